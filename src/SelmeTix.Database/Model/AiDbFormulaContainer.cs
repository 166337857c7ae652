using System;

namespace SelmeTix.Database.Model
{
    /// <summary>
    /// A calculated column with its formula and the source column (FormulaAttr) the formula reads.
    /// </summary>
    public class AiDbFormulaContainer
    {
        public AiDbColumn CalculatedColumn { get; }
        public AiDbFormula FormulaType { get; }
        public string FormulaText { get; }
        public string FormulaAttr { get; }

        /// <summary>
        /// Type of the calculated column: date parts are whole numbers, a Custom formula has the
        /// column's own type, other formulas carry the source column's values and so its type.
        /// </summary>
        public Type ColumnDataType { get; }

        public AiDbFormulaContainer(AiDbColumn calculatedAttr, AiDbFormula FormulaType, string FormulaText,
            string ParameterColumnName, Type parameterColumnType)
        {
            CalculatedColumn = calculatedAttr;
            this.FormulaType = FormulaType;
            this.FormulaText = FormulaText ?? "";
            FormulaAttr = ParameterColumnName;
            ColumnDataType = FormulaType switch
            {
                AiDbFormula.Date_Year or AiDbFormula.Date_Month => typeof(int),
                AiDbFormula.Custom => calculatedAttr.GetColumn().DataType,
                _ => parameterColumnType,
            };
        }
    }
}
