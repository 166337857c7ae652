using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SelmeTix.Data.Model.Common;
using SelmeTix.Database.Model;

namespace SelmeTix.Data.Model.SourceModel;

/// <summary>
/// Источник, содержит запрос
/// </summary>
[DisplayName("Источник")]
public class Source : DictionaryEntry
{
    [Display(Name = "Подключение")]
    public Guid? ConnectorId { get; set; }

    /// <summary>
    /// Nullable key: a source can exist with no connector.
    /// </summary>
    [ForeignKey("ConnectorId")]
    [Display(Name = "Подключение")]
    public SourceConnector Connector { get; set; }

    /// <summary>
    /// Queries that use this source, reached through SourceQuery.SourceId.
    /// </summary>
    public virtual List<SourceQuery> Queries { get; set; }

    /// <summary>
    /// Время в минутах, определяет срок актуальности данных после запуска запроса
    /// Для совместимости
    /// </summary>
    [Display(Name = "Срок кэширования, мин")]
    public int? CacheLifetime { get; set; }
}

/// <summary>
/// Подключение к СУБД, содержит строку подключения и драйвер
/// </summary>
[DisplayName("Подключение к БД")]
public class SourceConnector : DictionaryEntry
{
    /// <summary>
    /// Дравйвер используемый для подключения к СУБД
    /// </summary>
    [Display(Name = "Тип подключения")]
    public SourceDriver Driver { get; set; }

    /// <summary>
    /// Строка подключения к СУБД
    /// </summary>
    [Display(Name = "Строка подключения к СУБД")]
    public string ConnectionString { get; set; }

    /// <summary>
    /// Пароль к подключению
    /// </summary>
    [Display(Name = "Пароль")]
    public string Password { get; set; }

    /// <summary>
    /// Путь для файловых драйверов
    /// </summary>
    [Display(Name = "Каталог")]
    public string Path { get; set; }

    /// <summary>
    /// Кодировка источника данных, для файлового драйвера
    /// </summary>
    [Display(Name = "Кодовая страница")]
    public string CodePage { get; set; }

    /// <summary>
    /// Разделитель при чтении из файлового драйвера
    /// </summary>
    [Display(Name = "Разделитель")]
    public string Separator { get; set; }
}

/// <summary>
/// Запрос к БД, может использовать готовый (из БД) Результирующий запрос или получать данные из Excel
/// </summary>
[DisplayName("Запрос")]
public class SourceQuery : DictionaryEntry
{
    /// <summary>
    /// ИД подключения, если запрос делается к БД
    /// </summary>
    [Display(Name = "Источник")]
    public Source Source { get; set; }
    /// <summary>
    /// Not nullable, so every query must belong to a source.
    /// </summary>
    [Display(Name = "Источник")]
    public Guid SourceId { get; set; }

    /// <summary>
    /// Текст запроса если запрос делается к БД
    /// </summary>
    [Display(Name = "Текст запроса")]
    public string Text { get; set; }

    /// <summary>
    /// Данные в формате json
    /// </summary>
    [Display(Name = "Данные")]
    public string Data { get; set; }

    /// <summary>
    /// Имя файла, если запрос делается к Excel
    /// </summary>
    [Display(Name = "Имя файла")]
    public string FileName { get; set; }

    /// <summary>
    /// Название ключевого поля в БД используется для фильтров
    /// </summary>
    [Display(Name = "Ключ")]
    public string KeyField { get; set; }

    /// <summary>
    /// Название поля значения в БД
    /// </summary>
    [Display(Name = "Значение")]
    public string ValueField { get; set; }

    /// <summary>
    /// Описание аттрибутов запроса
    /// </summary>
    [Display(Name = "Атрибуты")]
    public List<SourceQueryAttr> Attrs { get; set; }

    /// <summary>
    /// Время в минутах, определяет срок актуальности данных после выполнения запроса
    /// </summary>
    [Display(Name = "Срок кэширования, мин")]
    public int? CacheLifetime { get; set; }
}

/// <summary>
/// Атрибут результата запроса
/// </summary>
[DisplayName("Атрибут запроса")]
[System.Diagnostics.DebuggerDisplay("Name = {Name}")]
public class SourceQueryAttr : DictionaryEntry
{
    /// <summary>
    /// Идентификатор запроса для которого описывается атрибут
    /// </summary>
    [Display(Name = "Запрос")]
    public Guid? QueryId { get; set; }

    [Display(Name = "Запрос")]
    [ForeignKey("QueryId")]
    public SourceQuery Query { get; set; }

    /// <summary>
    /// Наименование атрибута
    /// </summary>
    [StringLength(100)]
    [Display(Name = "Заголовок")]
    public string Title { get; set; } 

    /// <summary>
    /// Тип атрибута T - тэг, F - факт
    /// </summary>      
    [Display(Name = "Тип атрибута")]
    public AiDbColumnType AttrType { get; set; }

    /// <summary>
    /// Тип данных атрибута для колонки
    /// </summary>
    [Display(Name = "Тип данных")]
    public AiDbType DataType { get; set; }

    /// <summary>
    /// Правило трансформации
    /// </summary>
    [Display(Name = "Transformation rule")]
    public string TransformationRule { get; set; }

    /// <summary>
    /// Тип формулы аттрибута
    /// </summary>
    [Display(Name = "Формула")]
    public AiDbFormula FormulaType { get; set; }

    /// <summary>
    /// Формула аттрибута для расчитываемых полей либо регулярное выражение(или что-то еще) для тэгов
    /// </summary>
    [Display(Name = "Формула")]
    public string FormulaText { get; set; }

    /// <summary>
    /// Атрибут ил мера от которого зависит формула аттрибута
    /// </summary>
    [Display(Name = "Показатель формулы")]
    public Guid? FormulaAttrId { get; set; }

    /// <summary>
    /// Измерение, от которого зависит формула аттрибута
    /// </summary>
    [Display(Name = "Измерение")]
    public Guid? MeasureId { get; set; }

    /// <summary>
    /// A measure is recognised only by MeasureId being set, whatever AttrType holds.
    /// </summary>
    [Display(Name = "Измерение")]
    public bool IsMeasure()
    {
        return MeasureId != null;
    }

    /// <summary>
    /// Является ли показатель расчитываемым
    /// </summary>
    [Display(Name = "Расчитываемый")]
    public bool IsCalculated { get; set; }

    /// <summary>
    /// If Query is not loaded, the result begins with the dot, for example ".Amount".
    /// </summary>
    public string FullName()
    {
        return Query?.Name + "." + Name;
    }
}
