/// <summary>
/// Base of every reference record. Reference builds one per table row through the constructor that
/// takes the id, fills the public fields named by the row's attributes and calls OnDeserialized once
/// every file is read.
/// </summary>
public class ReferenceItem
{
	/// <summary>
	/// Row id; records of one class are keyed by it.
	/// </summary>
	public string id;

	/// <summary>
	/// Name of the record class, as given by the row's refClass attribute.
	/// </summary>
	public string refClass;

	public ReferenceItem(string id)
	{
		this.id = id;
	}

	/// <summary>
	/// Runs after all reference files are read, so cross-references between records can resolve.
	/// </summary>
	public virtual void OnDeserialized()
	{
	}
}
