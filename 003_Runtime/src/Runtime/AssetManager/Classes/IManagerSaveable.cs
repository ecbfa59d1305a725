/// <summary>
/// Persistence operations for an Editable record: create, save and delete.
/// </summary>
public interface IManagerSaveable {
  void Create (Editable editable);

  void Save (Editable editable);

  void Delete (Editable editable);
}
