using BRIVOVEX.Core.MVPVM.Models;
using BRIVOVEX.Core.MVPVM.ViewModels;
using Xunit;

namespace BRIVOVEX.Tests.Users
{
    /// <summary>
    /// The entries of the presenters' validation list keep their icon apart from their tooltip.
    /// </summary>
    public class ValidationVMTests
    {
        [Fact]
        public void IconKeyIsKeptApartFromTheTooltip()
        {
            var model = new ValidationM { Tooltip = "Required field" };
            var vm = new ValidationVM(model);
            string raised = null;
            vm.PropertyChanged += (s, e) => raised = e.PropertyName;

            vm.IconKey = "SymbolError";

            Assert.Equal("SymbolError", model.IconKey);
            Assert.Equal("Required field", vm.Tooltip);
            Assert.Equal("IconKey", raised);
        }
    }
}
