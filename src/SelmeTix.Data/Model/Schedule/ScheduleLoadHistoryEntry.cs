/*
 * One row per schedule load run, recording its outcome, error text, start and end times and entry
 * counts, with two error counts derived in code rather than stored.
 */
using SelmeTix.Data.Model.Common;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace SelmeTix.Data.Model.Schedule;

public class ScheduleLoadHistoryEntry : BaseEntity
{
    public bool IsSuccess { get; set; }

    public string Errors { get; set; }

    public DateTime StartDateTime { get; set; }
    public DateTime EndDateTime { get; set; }

    public int TotalScheduleEntriesCount { get; set; }
    public int ValidScheduleEntriesCount { get; set; }
    /// <summary>
    /// Example: 100 total, 95 valid and 90 loaded give 5 parse errors and 5 save errors.
    /// </summary>
    [NotMapped]
    public int ParseErrorsCount => TotalScheduleEntriesCount - ValidScheduleEntriesCount;

    public int LoadedScheduleEntriesCount { get; set; }
    [NotMapped]
    public int SaveErrorsCount => ValidScheduleEntriesCount - LoadedScheduleEntriesCount;
}
