/// <summary>
/// A value an EL_IDMap keys by its ID.
/// </summary>
public interface EL_IDMapValue<T> {
	T GetID();
}
