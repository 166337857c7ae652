/*
 * Entity classes for dashboards, templates, themes and widgets, plus the option objects a widget
 * keeps as JSON text. A Dashboard owns widgets through DashboardId; each widget may point at a
 * SourceQuery and holds items and filters that each reference a SourceQueryAttr. Items are read in
 * OrderNum order to pick fields for positioning. The Properties and Features strings are parsed on
 * demand by GetProperties and GetFeatures, which fall back to defaults, while ToJson, FromJson and
 * the copy constructor move whole widgets between instances.
 */
using SelmeTix.Data.Helpers;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.SourceModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Text.Json;
using SelmeTix.Database.Model;

namespace SelmeTix.Data.Model.DashboardModel;

/// <summary>
/// Дашбоард, отображает Представление
/// </summary>
[DisplayName("Дашбоард")]
public class Dashboard : DictionaryEntry
{
    [Display(Name = "Номер")]
    public int Number { get; set; }

    [Display(Name = "Заголовок")]
    public string Title { get; set; }

    [Display(Name = "Опубликован")]
    public bool Published { get; set; }

    [Display(Name = "Доступ без авторизации")]
    public bool AllowAnonymous { get; set; }
        
    [Display(Name = "Виджеты")]
    public virtual List<DashboardWidget> Widgets { get; set; }

    [Display(Name = "Настройка")]
    public string Settings { get; set; }

    [Display(Name = "Шаблон")]
    public string Template { get; set; }

    [Display(Name = "Тема")]
    public string Theme { get; set; }

    /// <summary>
    /// Marked obsolete as an error, so any source that reads or writes it fails to compile, while
    /// the property itself stays on the type.
    /// </summary>
    [Display(Name = "Шаблон")]
    [Obsolete("Шаблон задается в справочнике шаблонов", error: true)]
    public string TemplateContent { get; set; }

    [Display(Name = "Период автообновления, с")]
    public int? AutoRefreshSec { get; set; }
}

/// <summary>
/// Шаблон дашбоарда
/// </summary>
[DisplayName("Шаблоны")]
public class DashboardTemplate : DictionaryEntry
{
    [Display(Name = "Заголовок")]
    public string Title { get; set; }

    [Display(Name = "Шаблон")]
    public string Content { get; set; }

    [Display(Name = "CSS")]
    public string CSS { get; set; }

    [Display(Name = "javascript")]
    public string JS { get; set; }
}

/// <summary>
/// Тема
/// </summary>
[DisplayName("Тема")]
public class DashboardTheme : DictionaryEntry
{
    [Display(Name = "Описание")]
    public string Description { get; set; }

    [Display(Name = "Ссылка на CSS-файл")]
    public string CssUrl { get; set; }

    [Display(Name = "CSS")]
    public string CssText { get; set; }

    [Display(Name = "Ссылка на javascript-файл")]
    public string JsUrl { get; set; }

    [Display(Name = "javascript")]
    public string JsText { get; set; }
}

/// <summary>
/// Виджет
/// </summary>
[DisplayName("Виджет")]
public partial class DashboardWidget : DictionaryEntry, ICloneable
{
    /// <summary>
    /// Ignored in JSON so ToJson does not walk back into the dashboard and its widget list, which
    /// would form a cycle.
    /// </summary>
    [Display(Name = "Дашборд")]
    [System.Text.Json.Serialization.JsonIgnore]
    public virtual Dashboard Dashboard { get; set; }

    /// <summary>
    /// Not nullable, so every widget must belong to a dashboard.
    /// </summary>
    [Display(Name = "Дашборд")]
    [ForeignKey("Dashboard")]
    public Guid DashboardId { get; set; }

    /// <summary>
    /// Тип
    /// </summary>
    [Display(Name = "Тип")]
    public WidgetType WidgetType { get; set; }

    [Display(Name = "Видимый")]
    public bool IsVisible { get; set; }

    [Display(Name = "Активный")]
    public bool IsActive { get; set; }

    /// <summary>
    /// Позиция по x
    /// </summary>
    public string x { get; set; }

    /// <summary>
    /// Позиция по y
    /// </summary>
    public string y { get; set; }

    /// <summary>
    /// Ширина
    /// </summary>
    public string width { get; set; }

    /// <summary>
    /// Высота
    /// </summary>
    public string height { get; set; }

    /// <summary>
    /// Заголовок
    /// </summary>
    [Display(Name = "Заголовок")]
    public string Title { get; set; }

    /// <summary>
    /// Стиль заголовка
    /// </summary>
    [Display(Name = "Стиль заголовка")]
    public string TitleStyle { get; set; }

    [Display(Name = "Подзаголовок")]
    public string SubTitle { get; set; }

    [Display(Name = "Стиль подзаголовка")]
    public string SubTitleStyle { get; set; }

    /// <summary>
    /// Nullable: a widget may exist without a query.
    /// </summary>
    [Display(Name = "Запрос")]
    [ForeignKey("Query")]
    public Guid? QueryId { get; set; }

    /// <summary>
    /// Not excluded from JSON, so when loaded it is written out by ToJson and read back by FromJson
    /// together with the widget.
    /// </summary>
    [Display(Name = "Запрос")]
    public virtual SourceQuery Query { get; set; }

    /// <summary>
    /// Позиционирование
    /// </summary>
    public DashboardWidgetItem GetItem(int index)
    {
        // A null Items list yields null rather than an exception.
        if (Items == null)
            return null;
        // Positions count from zero after a stable sort by OrderNum; for items numbered 3, 1 and
        // 2, GetItem(1) returns the one numbered 2, an index past the end returns null, and a
        // negative index acts as 0.
        return Items.OrderBy(r => r.OrderNum).Skip(index).FirstOrDefault();
    }

    /// <summary>
    /// Позиционирование
    /// </summary>
    public string FirstField => Items?.OrderBy(r => r.OrderNum).FirstOrDefault()?.SourceQueryItem?.Name;

    /// <summary>
    /// Позиционирование
    /// </summary>
    public string SecondOrFirstField => Items?.OrderBy(r => r.OrderNum).Skip(1).FirstOrDefault()?.SourceQueryItem?.Name
        ?? FirstField;

    // Устаревшее, используется первый из атрибутов!
    /// <summary>
    /// Ключевое поле использующееся для Фильтрации и создания уникальности графика
    /// </summary>
    [Display(Name = "Ключевое поле")]
    [Obsolete("Используется первый элемент из атрибутов", error: true)]
    public string KeyField { get; set; }

    // Устаревшее, используется второй из атрибутов!
    /// <summary>
    /// Поле данных
    /// </summary>
    [Display(Name = "Поле значения")]
    [Obsolete("Используется второй или первый элемент из атрибутов", error: true)]
    public string DataField { get; set; }

    /// <summary>
    /// Порядок отображения
    /// </summary>
    [Display(Name = "Порядок")]
    public int? OrderNum { get; set; }

    [Display(Name = "Расположение")]
    public string TemplateCradle { get; set; }

    [Display(Name = "Тема")]
    public string Theme { get; set; }

    [Display(Name = "Стиль виджета")]
    public string Style { get; set; }

    /// <summary>
    /// JSON text for DashboardWidgetProperties, parsed by GetProperties.
    /// </summary>
    [Display(Name = "Дополнительные свойства")]
    public string Properties { get; set; }

    /// <summary>
    /// JSON text for DashboardWidgetFeatures, parsed by GetFeatures.
    /// </summary>
    [Display(Name = "Features")]
    public string Features { get; set; }

    /// <summary>
    /// Аттрибуты
    /// </summary>
    [Display(Name = "Атрибуты виджета")]
    public List<DashboardWidgetItem> Items { get; set; }

    /// <summary>
    /// Фильтры
    /// </summary>
    [Display(Name = "Атрибуты фильтра виджета")]
    public List<DashboardWidgetFilter> Filters { get; set; }

    [Display(Name = "Шаблон")]
    public string Content { get; set; }

    [Display(Name = "Ссылка на CSS-файл")]
    public string CssUrl { get; set; }

    [Display(Name = "CSS")]
    public string CssText { get; set; }

    [Display(Name = "Ссылка на javascript-файл")]
    public string JsUrl { get; set; }

    [Display(Name = "javascript")]
    public string JsText { get; set; }

    /// <summary>
    /// With the copy constructor present, this is the public parameterless constructor that
    /// JsonSerializer in FromJson uses to create widgets.
    /// </summary>
    public DashboardWidget()
    {
    }

    // Clone
    public DashboardWidget(DashboardWidget item)
    {
        // Copies scalar values and foreign keys only: the Dashboard and Query navigations and
        // every base member except Name keep their defaults, so the copy sits in the same
        // dashboard and uses the same query by key.
        DashboardId = item.DashboardId;
        Name = item.Name;
        WidgetType = item.WidgetType;
        IsVisible = item.IsVisible;
        IsActive = item.IsActive;
        OrderNum = item.OrderNum;
        TemplateCradle = item.TemplateCradle;

        x = item.x;
        y = item.y;
        width = item.width;
        height = item.height;

        Title = item.Title;
        TitleStyle = item.TitleStyle;
        SubTitle = item.SubTitle;
        SubTitleStyle = item.SubTitleStyle;

        QueryId = item.QueryId;

        Theme = item.Theme;
        Style = item.Style;
        Properties = item.Properties;
        Features = item.Features;
        Content = item.Content;
        CssUrl = item.CssUrl;
        CssText = item.CssText;
        JsUrl = item.JsUrl;
        JsText = item.JsText;

        // Each item and filter goes through Clone<T>; the lists themselves are new, and a null
        // list stays null.
        Items = item.Items?.Select(r => r.Clone<DashboardWidgetItem>()).ToList();
        Filters = item.Filters?.Select(r => r.Clone<DashboardWidgetFilter>()).ToList();
    }

    public DashboardWidgetProperties GetProperties()
    {
        // Empty or null text and any exception from malformed JSON both give a fresh default
        // object; the JSON text null deserializes to null and is returned as is.
        try
        {
            if (!string.IsNullOrEmpty(Properties))
                return JsonSerializer.Deserialize<DashboardWidgetProperties>(Properties);
        }
        catch { }
        return new DashboardWidgetProperties();
    }

    public DashboardWidgetFeatures GetFeatures()
    {
        try
        {
            // Missing JSON keys keep the initializers, so {} yields HasSummary and Selectable true
            // with empty Subscriptions and PublishEvents. Names match case-sensitively under
            // default options, so a key topN would not set TopN.
            if (!string.IsNullOrEmpty(Features))
                return JsonSerializer.Deserialize<DashboardWidgetFeatures>(Features);
        }
        catch { }

        return new DashboardWidgetFeatures();
    }

    public string ToJson()
    {
        // Options are built on each call; Items and Filters are written too, but their Widget
        // back-references are ignored.
        var options = new JsonSerializerOptions()
        {
            WriteIndented = true,
            Converters = { new JsonConverterDashboardNull() }
        };

        return JsonSerializer.Serialize(this, options);
    }

    /// <summary>
    /// The Dashboard navigation and the Widget back-references of items and filters stay unset on
    /// the result, since they are ignored in JSON.
    /// </summary>
    public static DashboardWidget FromJson(string value)
    {
        var options = new JsonSerializerOptions()
        {
            WriteIndented = true,
            Converters = { new JsonConverterDashboardNull() }
        };

        // Unlike GetProperties, malformed input throws here instead of falling back.
        return JsonSerializer.Deserialize<DashboardWidget>(value,options);
    }
}

/// <summary>
/// Фильтр для Источника
/// </summary>
[DisplayName("Фильтр виджета")]
[System.Diagnostics.DebuggerDisplay("Value = {Value}")]
public class DashboardWidgetFilter : DictionaryEntry
{
    /// <summary>
    /// Фильтр принадлежит виджету
    /// </summary>
    [Display(Name = "Виджет")]
    public Guid WidgetId { get; set; }

    /// <summary>
    /// Фильтр принадлежит виджету
    /// </summary>
    [Display(Name = "Виджет")]
    [System.Text.Json.Serialization.JsonIgnore]
    [ForeignKey("WidgetId")]
    public virtual DashboardWidget Widget { get; set; }

    /// <summary>
    /// Поле фильтра
    /// </summary>
    [Display(Name = "Атрибут запроса")]
    public Guid? SourceQueryItemId { get; set; }

    /// <summary>
    /// Поле фильтра
    /// </summary>
    [Display(Name = "Атрибут запроса")]
    [ForeignKey("SourceQueryItemId")]
    public SourceQueryAttr SourceQueryItem { get; set; }

    /// <summary>
    /// Значение (текст) фильтра
    /// </summary>
    [Display(Name = "Значение фильтра")]
    public string Value { get; set; }

    public DashboardWidgetFilter()
    {
    }
}

/// <summary>
/// Аттрибуты виджета, использует атрибут из запроса
/// </summary>
[DisplayName("Атрибут виджета")]
public class DashboardWidgetItem : DictionaryEntry
{
    /// <summary>
    /// Элемент виджета принадлежит Виджету
    /// </summary>
    [Display(Name = "Виджет")]
    public Guid WidgetId { get; set; }

    /// <summary>
    /// Аттрибуты виджета
    /// </summary>
    [Display(Name = "Виджет")]
    [System.Text.Json.Serialization.JsonIgnore]
    [ForeignKey("WidgetId")]
    public virtual DashboardWidget Widget { get; set; }

    /// <summary>
    /// Поле фильтра
    /// </summary>
    [Display(Name = "Атрибут запроса")]
    public Guid? SourceQueryItemId { get; set; }

    /// <summary>
    /// Поле фильтра
    /// </summary>
    [Display(Name = "Атрибут запроса")]
    [ForeignKey("SourceQueryItemId")]
    public SourceQueryAttr SourceQueryItem { get; set; }

    /// <summary>
    /// Заголовок
    /// </summary>
    [Display(Name = "Заголовок")]
    public string Title { get; set; }
    
    /// <summary>
    /// Формат отображения
    /// </summary>
    [Display(Name = "Формат отображения")]
    public string DataFormat { get; set; }

    /// <summary>
    /// Сортировка
    /// </summary>
    [Display(Name = "Сорт.")]
    public AiDbColumnSort Sort { get; set; }      
    
    /// <summary>
    /// Ширина
    /// </summary>
    [Display(Name = "Ширина")]
    [StringLength(250)]
    public string Width { get; set; }
    
    /// <summary>
    /// Функция агрегирования
    /// </summary>
    [Display(Name = "Функция агрегирования")]
    [StringLength(250)]
    public string Aggregate { get; set; }

    /// <summary>
    /// Функция агрегирования
    /// </summary>
    public AiDbColumnAggrFunction AggrFunction
    {
        get
        {
            // Matching ignores case, and null or any unknown text maps to None. "AVG" maps to Avg
            // and "UNIQUES" to Uniques.
            return Aggregate?.ToUpper() switch
            {
                "SUM" => AiDbColumnAggrFunction.Sum,
                "AVG" => AiDbColumnAggrFunction.Avg,
                "MIN" => AiDbColumnAggrFunction.Min,
                "MAX" => AiDbColumnAggrFunction.Max,
                "COUNT" => AiDbColumnAggrFunction.Count,
                "UNIQUES" => AiDbColumnAggrFunction.Uniques,
                _ => AiDbColumnAggrFunction.None
            };
        }
    }

    /// <summary>
    /// Порядковый номер
    /// </summary>
    [Display(Name = "Порядковый номер")]
    public int OrderNum { get; set; }
}

/// <summary>
/// Расширение конфигурации виджета
/// </summary>
public class DashboardWidgetFeatures
{
    public int? TopN { get; set; }

    public int? MoreAfter { get; set; }

    public bool MixedChart { get; set; }

    /// <summary>
    /// Default to true when the key is missing from the JSON, and on the object GetFeatures returns
    /// for empty or invalid text.
    /// </summary>
    public bool HasSummary { get; set; } = true;
    public bool Selectable { get; set; } = true;

    /// <summary>
    /// Start as empty lists so a missing key yields an empty list, though an explicit null in the
    /// JSON replaces them with null.
    /// </summary>
    public List<string> Subscriptions { get; set; } = new();
    public List<string> PublishEvents { get; set; } = new();

    /// <summary>
    /// ABC and ColorRange have no initializer and stay null unless the JSON supplies them.
    /// </summary>
    public DashboardWidgetFeatureABC ABC { get; set; }

    public List<DashboardWidgetFeatureColorRange> ColorRange { get; set; }

    public string WidgetSubType { get; set; }

    public int? ConditionType { get; set; }
}

/// <summary>
/// Lowercase property names match the JSON keys from, to and color exactly under the default
/// case-sensitive options.
/// </summary>
public class DashboardWidgetFeatureColorRange
{
    public int from { get; set; }
    public int to { get; set; }
    public string color { get; set; }
}

public class DashboardWidgetFeatureABC
{
    /// <summary>
    /// Defaults of 80, 15 and 5 sum to 100 and apply to any key missing from a supplied ABC object.
    /// </summary>
    public int PercentA { get; set; } = 80;
    public string ColorA { get; set; } = "#ff4000";

    public int PercentB { get; set; } = 15;
    public string ColorB { get; set; } = "#ffff00";

    public int PercentC { get; set; } = 5;
    public string ColorC { get; set; } = "#00bfff";
}
