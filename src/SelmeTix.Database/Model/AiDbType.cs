/*
 * Value types a column may hold, each with a Russian Display label; Unknown is the zero value, so
 * an unset field reads as Unknown.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Database.Model
{
    public enum AiDbType
    {
        [Display(Name = "Не определено")]
        Unknown,
        [Display(Name = "Целое")]
        Integer,
        [Display(Name = "Строка")]
        String,

        [Display(Name = "Вещественное")]
        Double,
        [Display(Name = "Дата")]
        Date,
        [Display(Name = "Дата и время")]
        DateTime,
    }
}
