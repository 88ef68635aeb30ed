/*
 * Checks that LOGInfo keeps its processing notes, skipping whitespace-only ones and adding
 * addresses joined with ';'. It also checks that the address getters join with the given separator
 * and that a null list reads as empty.
 */
using Xunit;

namespace TaldaZa.Tests
{
    public class LOGInfoTests
    {
        [Fact]
        public void LOGInfo_KeepsProcessingInfoAndJoinsAddresses()
        {
            LOGInfo log = new LOGInfo();
            log.AddProcessingInfo("prepared");
            log.AddProcessingInfo("   ");
            log.AddProcessingInfo("sent to: ", new[] { "a@x.com", "b@x.com" });
            log.TO = new[] { "a@x.com", "b@x.com" };
            log.CC = null;

            Assert.Equal(new[] { "prepared", "sent to: a@x.com;b@x.com" }, log.ProcessingInfo);
            Assert.Equal("a@x.com; b@x.com", log.GetToAddresses("; "));
            Assert.Equal("", log.GetCCAddresses(";"));
            Assert.Empty(log.CC);
        }
    }
}
