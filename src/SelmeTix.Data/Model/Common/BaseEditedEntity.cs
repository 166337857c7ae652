using System;
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Data.Model.Common;

public abstract class BaseEditedEntity : BaseEntity, ICloneable
{
    [Display(Name = "Признак удаления")]
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Кто создал
    /// </summary>
    [Display(Name = "Кто создал")]
    [StringLength(100)]
    public string CreatedBy { get; set; }

    /// <summary>
    /// Дата/время создания
    /// </summary>
    [Display(Name = "Дата/время создания")]
    public DateTime? Created { get; set; }

    /// <summary>
    /// Кто изменил
    /// </summary>
    [Display(Name = "Кто изменил")]
    [StringLength(100)]
    public string ModifiedBy { get; set; }

    /// <summary>
    /// Дата/время изменения
    /// </summary>
    [Display(Name = "Дата/время изменения")]
    public DateTime? Modified { get; set; }

    /// <inheritdoc cref="ICloneable"/>
    public virtual object Clone()
    {
        // MemberwiseClone is shallow, so reference members and audit fields are shared with or
        // copied from the source.
        var result = MemberwiseClone();
        (result as BaseEditedEntity).Id = Guid.Empty; // обнуляем идентификатор

        return result;
    }

    /// <summary>
    /// Клонировать объект с приведением прототипа
    /// </summary>
    /// <typeparam name="T">Тип клона</typeparam>
    /// <returns>Новый экземпляр объекта</returns>
    public virtual T Clone<T>() where T : BaseEditedEntity
    {
        // Returns null when T is not the runtime type of this object or one of its bases.
        var result = MemberwiseClone() as BaseEditedEntity;  // тут же произойдет приведение типов
        // An empty Id marks the copy as a new record rather than the source's key.
        result.Id = Guid.Empty; // обнуляем идентификатор

        return result as T;
    }
}
