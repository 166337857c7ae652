namespace SelmeTix.Data.Model.Common;

/// <summary>
/// Базовый интерфейс для таблиц авторизации
/// </summary>
public interface IDictionaryEntity
{
    /// <summary>
    /// Name is the only required string. The audit fields are nullable.
    /// </summary>
    Guid Id { get; set; }
    bool IsDeleted { get; set; }
    string? CreatedBy { get; set; }
    DateTime? Created { get; set; }
    string? ModifiedBy { get; set; }
    DateTime? Modified { get; set; }
    string Name { get; set; }
}
