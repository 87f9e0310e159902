/*
 * Checks that DataXml returns the hex string it was given and reports failure as the string
 * "false". The second test overwrites configuration.xml in the test output folder and restores its
 * shipped text afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace NetworkSettings.Tests
{
    public class DataXmlTests
    {
        private static readonly string ConfigPath = AppDomain.CurrentDomain.BaseDirectory + "/configuration.xml";

        [Fact]
        public void WriteDataStoresHexThatReadDataReturns()
        {
            DataXml da = new DataXml();
            Assert.Equal("true", da.WriteData("3AFFFFFFFF05"));
            Assert.Equal("3AFFFFFFFF05", da.ReadData());
        }

        [Fact]
        public void WriteDataAnswersFalseWithoutHexElement()
        {
            string shipped = File.ReadAllText(ConfigPath);
            try
            {
                File.WriteAllText(ConfigPath, "<AllData><data></data></AllData>");
                Assert.Equal("false", new DataXml().WriteData("3AFF"));
            }
            finally
            {
                // Restoring in finally keeps the replaced file from leaking into other tests that
                // read configuration.xml, even when the assertion fails.
                File.WriteAllText(ConfigPath, shipped);
            }
        }
    }
}
