/*
 * The result of a ClickOnce removal: the shortcut paths that were deleted and whether the
 * start-menu folder was deleted.
 */
namespace zaldeRia.Setup.ClickOnce.Steps;

public class ClickOnceShortcuts(string[] removedShortcutPaths, bool startMenuFolderRemoved) {
	public string[] RemovedShortcutPaths { get; } = removedShortcutPaths;
	public bool StartMenuFolderRemoved { get; } = startMenuFolderRemoved;
}
