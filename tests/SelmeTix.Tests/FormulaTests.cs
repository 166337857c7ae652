/*
 * Evaluates texts through FormulaService. Text starting with = is computed, and other text is
 * returned unchanged. A malformed formula yields a non-empty message instead of throwing, and
 * EvaluateDataTable fills a column row by row.
 */
using System.Data;
using SelmeTix.Formula;

namespace SelmeTix.Tests
{
    public class FormulaTests
    {
        private readonly IFormulaService formula = new FormulaService();

        /// <summary>
        /// Multiplication binds tighter than addition, so 1+2*3 is 7. #...# marks a date literal.
        /// AddMonths lands on the target month's last day when the start day does not exist there.
        /// </summary>
        public static TheoryData<string, object> Formulas => new()
        {
            { "=1+2*3", 7 },
            { "=GetYear(#2024-05-17#)", 2024 },
            { "=AddMonths(#2024-01-31#, 1)", new DateTime(2024, 2, 29) },
            { "=GetQuarter(#2024-05-17#)", 2 },
            { "plain text", "plain text" },
        };

        [Theory]
        [MemberData(nameof(Formulas))]
        public void Evaluate_GivesValue(string text, object expected)
        {
            Assert.Equal(expected, formula.Evaluate(text));
        }

        [Fact]
        public void Evaluate_BadFormula_GivesErrorText()
        {
            var result = Assert.IsType<string>(formula.Evaluate("=1+*"));
            Assert.NotEmpty(result);
        }

        [Fact]
        public void EvaluateDataTable_FillsColumnFromDottedNames()
        {
            var table = new DataTable();
            table.Columns.Add("Price", typeof(double));
            table.Columns.Add("Sales.Qty", typeof(int));
            table.Rows.Add(2.5, 4);
            table.Rows.Add(10.0, 3);

            // The Total column is never added to the table, so the call must add it. Dotted names
            // match whole column names: 2.5*4 gives 10 and 10*3 gives 30.
            formula.EvaluateDataTable(table, new DataColumn("Total", typeof(double)), "=Price * Sales.Qty");

            Assert.Equal(new[] { 10.0, 30.0 }, table.Rows.Cast<DataRow>().Select(r => (double)r["Total"]));
        }
    }
}
