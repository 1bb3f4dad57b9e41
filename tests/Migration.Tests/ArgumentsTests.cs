/*
 * Checks that Arguments reads -, -- and / switches as true flags, and name=value or name:value
 * pairs with their quotes removed. It also checks that a missing name yields the given default,
 * and that a value that does not parse as the default's type throws FormatException.
 */
using System;
using Migration.Helpers;
using Xunit;

namespace Migration.Tests
{
    public class ArgumentsTests
    {
        [Fact]
        public void EachSwitchFormLandsUnderItsName()
        {
            var args = new Arguments(new[] { "-one", "--two", "/three", "four=4", "five:'v:5'", "-six=\"six\"", "bad=maybe" });

            Assert.True(args.Get("one", false));
            Assert.True(args.Get("two", false));
            Assert.True(args.Get("three", false));
            Assert.Equal(4, args.Get("four", 0));
            Assert.Equal("v:5", args.Get("five", ""));
            Assert.Equal("six", args.Get("six", ""));
            Assert.Equal("none", args.Get("missing", "none"));
            Assert.Equal(7, args.Get("missing", 7));
            Assert.Throws<FormatException>(() => args.Get("bad", false));
        }
    }
}
