/*
 * A progress value that raises Changed on every update. Setting a percent clears the indeterminate
 * state, and disposing sets 100.
 */
namespace zaldeRia.Setup.Progress;

public class SetupProgress : IDisposable {
	int percent;
	public event Action Changed;
	public bool IsIndeterminate { get; private set; }

	public int Percent {
		get => percent;
		set {
			percent = value;
			IsIndeterminate = false;
			Changed?.Invoke();
		}
	}

	public void SetIndeterminate() {
		IsIndeterminate = true;
		Changed?.Invoke();
	}

	public void Dispose() => Percent = 100;
}
