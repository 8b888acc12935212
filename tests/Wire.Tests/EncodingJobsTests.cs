using System;
using System.Text;
using Xunit;

namespace Wire.Tests
{
    public class EncodingJobsTests
    {
        [Theory]
        [InlineData("wire:encode-base64-sharp", "wire:decode-base64-sharp", "GB2312", "线束 wire 1")]
        [InlineData("wire:encode-base64-sharp-big5", "wire:decode-base64-sharp-big5", "BIG5", "線束")]
        public void Base64EncodesInItsCodePageAndDecodesBack(string encode, string decode, string codePage, string text)
        {
            string encoded = Lisp.CallText(encode, text);
            // The expected value is the Base64 of the text's bytes in that code page, so the same
            // characters give different results under GB2312 and BIG5.
            Assert.Equal(Convert.ToBase64String(Encoding.GetEncoding(codePage).GetBytes(text)), encoded);
            Assert.Equal(text, Lisp.CallText(decode, encoded));
        }

        [Fact]
        public void Base64UsesOnlyTheFirstTextArgument()
        {
            Assert.Equal("YWJj", Lisp.CallText("wire:encode-base64-sharp", "abc", "ignored"));
        }

        [Fact]
        public void Base64WithoutTextOrWithBadInputThrows()
        {
            // With no text argument the job fails on the missing first argument instead of
            // returning nil.
            Assert.Throws<ArgumentOutOfRangeException>(() => Lisp.Call("wire:encode-base64-sharp"));
            Assert.Throws<FormatException>(() => Lisp.CallText("wire:decode-base64-sharp", "not base64!"));
        }

        [Fact]
        public void Md5GivesUpperCaseHexWithoutDashes()
        {
            // "abc" gives the well-known MD5 digest, written as upper-case hex with no dashes.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Lisp.CallText("wire:encode-MD5-sharp", "abc"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Lisp.Call("wire:encode-MD5-sharp"));
        }
    }
}
