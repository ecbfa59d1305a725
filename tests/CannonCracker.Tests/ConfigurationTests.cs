/*
 * Loads a small global configuration XML with an int setting and a float setting, each marked by
 * its type attribute, and checks that both are read. It also checks that StartMoneyIngame, which
 * the XML leaves out, still reads 1500.
 */
using Dralavia.Xml;
using Xunit;

namespace CannonCracker.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void GlobalConfigurationReadsTypedValuesAndKeepsDefaults()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<global_configuration><max_player_level type=\"int\">42</max_player_level>"
                + "<price_sell_factor type=\"float\">0.25</price_sell_factor></global_configuration>");

            CCCConfiguration.LoadConfiguration(document);

            Assert.Equal(42, CCCConfiguration.Instance.MaxPlayerLevel);
            Assert.Equal(0.25f, CCCConfiguration.Instance.PriceSellFactor);
            Assert.Equal(1500, CCCConfiguration.Instance.StartMoneyIngame);
        }
    }
}
