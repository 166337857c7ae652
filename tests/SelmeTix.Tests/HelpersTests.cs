/*
 * Tests form binding and elapsed-time text from the helper extensions. Post builds a request
 * carrying the given form fields and switches the current culture to ru-RU, which the date and
 * decimal strings depend on. FillFromRequest copies matching fields onto a Contract. Its
 * properties cover each bound type, nullable variants, initialised defaults and a Display name.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Ralvelor.ServiceKit.Helpers;
using ServiceKit.Helpers;

namespace SelmeTix.Tests
{
    public class HelpersTests
    {
        public enum ContractKind { First, Second }

        public class Contract
        {
            public string Name { get; set; }
            public DateTime? Signed { get; set; }
            public decimal Amount { get; set; }
            public bool Active { get; set; }
            public ContractKind Kind { get; set; }
            public bool? Approved { get; set; }
            public ContractKind? Backup { get; set; }
            public ContractKind Stage { get; set; } = ContractKind.Second;
            public Guid? OwnerId { get; set; }
            public string Code { get; set; } = "keep";
            [Display(Name = "Количество")]
            public int Count { get; set; }
        }

        private static HttpRequest Post(Dictionary<string, StringValues> form)
        {
            // The sites bind forms in requests localised to ru-RU by default.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            var context = new DefaultHttpContext();
            context.Request.Form = new FormCollection(form);
            return context.Request;
        }

        [Fact]
        public void FillFromRequest_BindsPrefixedFields()
        {
            var owner = Guid.NewGuid();
            var request = Post(new()
            {
                ["Contract.Name"] = "Поставка",
                ["Name"] = "without prefix",
                ["Contract.Signed"] = "17.05.2024",
                ["Contract.Amount"] = "1234,56",
                ["Contract.Active"] = "on",
                ["Contract.Kind"] = "Second",
                ["Contract.OwnerId"] = owner.ToString(),
                ["Contract.Code"] = "changed",
                ["Contract.Count"] = "7",
                ["Contract.Approved"] = "on",
                ["Contract.Backup"] = "Second",
                ["Contract.Stage"] = "",
            });
            var contract = new Contract();

            // Only fields named Contract.<property> are bound, so the bare Name field is ignored.
            // Names passed after the request are skipped, which leaves Code at its initial value.
            contract.FillFromRequest(request, "Contract.Code");

            Assert.Equal("Поставка", contract.Name);
            Assert.Equal(new DateTime(2024, 5, 17), contract.Signed);
            Assert.Equal(1234.56m, contract.Amount);
            Assert.True(contract.Active);
            Assert.Equal(ContractKind.Second, contract.Kind);
            Assert.Equal(owner, contract.OwnerId);
            Assert.Equal("keep", contract.Code);
            Assert.Equal(7, contract.Count);
            // The checkbox value on binds to true. An empty Stage binds to the enum's first
            // member, overwriting the Second set by its initialiser.
            Assert.Equal((true, ContractKind.Second, ContractKind.First), (contract.Approved, contract.Backup, contract.Stage));
            // The full namespace selects this PropertyHelper from the two imported helper
            // namespaces. Given one key and value, it binds by the bare property name, with no
            // prefix.
            ServiceKit.Helpers.PropertyHelper.SetPropertyValue(contract, new KeyValuePair<string, StringValues>("Backup", "First"));
            Assert.Equal(ContractKind.First, contract.Backup);
        }

        [Fact]
        public void FillFromRequest_BadInt_NamesField()
        {
            var request = Post(new() { ["Contract.Count"] = "семь" });

            // Assert.Throws needs exactly Exception, not a subclass. The message must carry the
            // Display name rather than the property name.
            var error = Assert.Throws<Exception>(() => new Contract().FillFromRequest(request));
            Assert.Contains("Количество", error.Message);
        }

        [Fact]
        public void PassedFrom_YearsMonthsDays()
        {
            // Going back three days, one month and two years gives three parts, each number
            // followed by its short unit. A null date gives an empty string.
            var since = DateTime.Now.AddDays(-3).AddMonths(-1).AddYears(-2);

            Assert.Equal("2 г. 1 мес. 3 дн.", since.PassedFrom());
            Assert.Equal("2 г. 1 мес. 3 дн.", ((DateTime?)since).PassedFrom());
            Assert.Equal("", ((DateTime?)null).PassedFrom());
        }
    }
}
