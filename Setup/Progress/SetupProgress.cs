namespace zaldeRia.Setup.Progress;

public class SetupProgress : IDisposable {
	int percent;
	public event Action Changed;
	public bool IsIntermediate { get; private set; }

	public int Percent {
		get => percent;
		set {
			percent = value;
			IsIntermediate = false;
			Changed?.Invoke();
		}
	}

	public void SetIntermediate() {
		IsIntermediate = true;
		Changed?.Invoke();
	}

	public void Dispose() => Percent = 100;
}
