using MobileDataModel;
using Xunit;

namespace Enterprise.Tests
{
    public class DataModelTests
    {
        [Fact]
        public void HexUtils_RoundTripsBytesInBothForms()
        {
            byte[] bytes = { 0x0A, 0xFF, 0x00 };

            Assert.Equal("0AFF00", HexUtils.ByteArrayToHexString(bytes));
            Assert.Equal(bytes, "0aff00".HexStringToByteArray());
            Assert.Equal("", new byte[0].ByteArrayToHexString());
        }
    }
}
