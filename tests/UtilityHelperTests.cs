using System;
using Velrovik.Utility;
using Xunit;

namespace Velrovik.Tests
{
    public class UtilityHelperTests
    {
        [Fact]
        public void CompareDates_CountsYearsMonthsDaysAsItsCommentSays()
        {
            var span = UtilityHelper.CompareDates(new DateTime(2007, 10, 1), new DateTime(2065, 1, 31));
            Assert.Equal(new[] { 57, 3, 30, 0 }, new[] { span.Years, span.Months, span.Days, span.Hours });

            span = UtilityHelper.CompareDates(new DateTime(2065, 7, 1), new DateTime(2007, 10, 5));
            Assert.Equal(new[] { 57, 8, 26 }, new[] { span.Years, span.Months, span.Days });
        }
    }
}
