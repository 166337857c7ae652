namespace SelmeTix.Data.Model.Common
{
    /// <summary>
    /// Базовый интерфейс для таблиц БД
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// Only a getter is required, so implementers may still add a setter.
        /// </summary>
        Guid Id { get; }
    }
}
