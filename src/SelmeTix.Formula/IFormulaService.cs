/*
 * Contract for evaluating a formula alone or over each DataTable row.
 */
using System.Data;

namespace SelmeTix.Formula
{
    public interface IFormulaService
    {
        object Evaluate(string formula);
        void EvaluateDataTable(DataTable datatable, DataColumn column, string formula);
    }
}
