
/// <summary>
/// One queued job of a Quebox, run once when its check passes.
/// </summary>
public interface IQueEntity
{
	void Execute();
}
