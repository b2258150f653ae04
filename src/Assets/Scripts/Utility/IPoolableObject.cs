/// <summary>
/// Pooled objects expose an activity flag, a settable pool id and Deactivate.
/// </summary>
public interface IPoolableObject {
	bool IsActive { get; }
	int PoolId { get; set; }
	void Deactivate();
}
