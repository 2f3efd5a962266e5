/*
 * Wraps the silent engine in a small WinForms window. Execute runs the message loop and, once the
 * window is shown, runs the scenario on a background thread. Engine hooks called from that thread
 * post their control changes back through BeginInvoke. Cancel only raises the flag that scenarios
 * poll, and the launch button runs the offered action through the same error-catching Run. Close
 * stays disabled while work runs, and Execute returns the error of the last finished work.
 */
using System.Windows.Forms;
using zaldeRia.Setup.Errors;
using zaldeRia.Setup.Progress;
using zaldeRia.Setup.Scenarios;

namespace zaldeRia.Setup.Engines;

public class InteractiveEngine : SilentEngine {
	/// <summary>
	/// There is no control box, so the window closes only through the Close button or code.
	/// </summary>
	readonly Form form = new Form { Width = 480, Height = 220, ControlBox = false };
	readonly Label caption = new Label { Dock = DockStyle.Top }, message = new Label { Name = "message", Dock = DockStyle.Top }, description = new Label { Dock = DockStyle.Fill };
	readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Top };
	readonly Button launch = new Button { AutoSize = true, Visible = false }, cancel = new Button { Text = "Cancel", Enabled = false }, close = new Button { Name = "close", Text = "Close", Enabled = false };
	/// <summary>
	/// Written on the worker thread by EnableLaunch and read on the UI thread, hence volatile.
	/// </summary>
	volatile Action launchAction;
	SetupError lastError = SetupError.Success;

	public InteractiveEngine(ISetupContext context) : base(context) {
		var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
		buttons.Controls.AddRange([close, cancel, launch]);
		form.Controls.AddRange([description, message, bar, caption, buttons]);
		form.Text = context.Manifest.ProductName;
		cancel.Click += (s, e) => IsCancelled = true;
		launch.Click += (s, e) => {
			// Copied first because DisableLaunch clears the field.
			var action = launchAction;
			DisableLaunch();
			Start(() => Run(action), true);
		};
		close.Click += (s, e) => form.Close();
	}

	public override SetupError Execute(ISetupScenario scenario) {
		// Started on Shown because BeginInvoke needs the window's handle to exist.
		form.Shown += (s, e) => Start(() => base.Execute(scenario), false);
		Application.Run(form);
		return lastError;
	}

	// Off the UI thread; a launch action that offers no new one closes the window.
	void Start(Func<SetupError> work, bool isLaunchAction) {
		IsCancelled = false;
		close.Enabled = false;
		message.Text = "";
		new Thread(() => {
			var error = work();
			OnUi(() => {
				lastError = error;
				// On failure the message label shows the error and the window stays open.
				if (error != SetupError.Success) message.Text = error.Message;
				else if (isLaunchAction && launchAction == null) form.Close();
				close.Enabled = true;
			});
		}) { IsBackground = true }.Start();
	}

	void OnUi(Action action) => form.BeginInvoke(action);

	public override void EnableCancel() => OnUi(() => cancel.Enabled = true);
	public override void DisableCancel() => OnUi(() => cancel.Enabled = false);

	public override void EnableLaunch(string title, string description, Action action) {
		launchAction = action;
		OnUi(() => {
			launch.Text = title;
			this.description.Text = description;
			launch.Visible = true;
		});
	}

	public override void DisableLaunch() {
		launchAction = null;
		OnUi(() => {
			launch.Visible = false;
			description.Text = "";
		});
	}

	public override SetupProgress CreateProgress(string caption) {
		var progress = base.CreateProgress(caption);
		progress.Changed += () => OnUi(() => {
			bar.Style = progress.IsIndeterminate ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
			bar.Value = progress.Percent;
		});
		OnUi(() => this.caption.Text = caption);
		return progress;
	}
}
