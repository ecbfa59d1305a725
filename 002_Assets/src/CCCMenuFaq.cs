/// <summary>
/// Reuses the credits menu, pointing it at the FAQ XML file and the "Faq" analytics screen.
/// </summary>
public class CCCMenuFaq : CCCMenuCredits
{
    public CCCMenuFaq()
    {
        m_XMLPath = "Xml/faq.xml";
        m_GoogleAnalyticsScreen = "Faq";
    }
}
