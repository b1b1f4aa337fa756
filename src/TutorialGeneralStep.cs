/// <summary>
/// Callbacks a TutorialFSM invokes on entering, updating and leaving a step.
/// </summary>
public abstract class TutorialGeneralStep<T> {
	public abstract void onEnter(T guy);
	public abstract void onUpdate(T guy);
	public abstract void onExit(T guy);
}
