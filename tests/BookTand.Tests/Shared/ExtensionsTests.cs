/*
 * Checks the guard extensions: each rejects its empty case with the expected exception type and
 * parameter name, and present values pass without throwing.
 */
using System;
using Shared.Extensions;
using Xunit;

namespace BookTand.Tests
{
    public class ExtensionsTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("  ")]
        public void BlankStringIsRejectedLikeNull(string value)
        {
            // null, empty and whitespace all give ArgumentOutOfRangeException; null does not get
            // ArgumentNullException here.
            var e = Assert.Throws<ArgumentOutOfRangeException>(() => value.ThrowIfParameterIsNullOrWhiteSpace("cpr"));
            Assert.Equal("cpr", e.ParamName);
        }

        [Fact]
        public void EmptyGuidIsRejected()
        {
            var e = Assert.Throws<ArgumentOutOfRangeException>(() => Guid.Empty.ThrowIfParameterIsEmpty("id"));
            Assert.Equal("id", e.ParamName);
        }

        [Fact]
        public void NullParameterIsRejected()
        {
            var e = Assert.Throws<ArgumentNullException>(() => ((object)null).ThrowIfParameterIsNull("person"));
            Assert.Equal("person", e.ParamName);
        }

        [Theory]
        [InlineData(null, "session is null.")]
        [InlineData(" ", "session is null.")]
        [InlineData("Log in first.", "session is null. Log in first.")]
        public void NullStateNamesTheObjectAndAddsAnyMessage(string message, string expected)
        {
            // The message is "<name> is null.", followed by a space and the given message only
            // when that message is not blank: " " and null both give "session is null.".
            var e = Assert.Throws<NullReferenceException>(() => ((object)null).ThrowIfObjectIsNull("session", message));
            Assert.Equal(expected, e.Message);
        }

        [Fact]
        public void PresentValuesPass()
        {
            "x".ThrowIfParameterIsNullOrWhiteSpace("cpr");
            Guid.NewGuid().ThrowIfParameterIsEmpty("id");
            new object().ThrowIfParameterIsNull("person");
            // Called without a message, which shows the message argument is optional.
            new object().ThrowIfObjectIsNull("session");
        }
    }
}
