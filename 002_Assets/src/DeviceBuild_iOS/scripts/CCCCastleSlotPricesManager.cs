/*
 * Loads the price of each castle slot from slotprices.xml into a dictionary keyed by slot index
 * and hands lookups to the single registered instance. OnAddManager sets the static instance
 * before calling the base, then parses the file. OnRemoveManager clears the instance after the
 * base call, so Instance is null whenever no manager is registered.
 */
using System;
using System.Collections.Generic;

internal class CCCCastleSlotPricesManager : CDralaviaManagerBase
{
    static private CCCCastleSlotPricesManager m_Instance;
    private Dictionary<int, CCCSlotPrice> m_SlotPrices = new Dictionary<int, CCCSlotPrice>();
	
	public CCCCastleSlotPricesManager()
	{ }

    public static CCCCastleSlotPricesManager Instance
    {
        get { return m_Instance; }
    }

    protected override void OnAddManager()
    {
        m_Instance = this;
        base.OnAddManager();
        CreatePrices();
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        m_Instance = null;
    }

    public CCCSlotPrice GetPriceForSlot(int _Idx)
    {
        // Throws KeyNotFoundException for any index that had no slotprice element, including every
        // index when loading failed.
        return m_SlotPrices[_Idx];
    }

    private void CreatePrices()
    {
        Dralavia.Xml.XmlDocument doc;
        try
        {
            // If reading the file throws, the error is logged and the dictionary stays empty.
            doc = CCCFileManager.Instance.GetXmlDocument("slotprices.xml");
        }
        catch (Exception e)
        {
            CDralaviaDebug.LogError(e.ToString());
            return;
        }

        Dralavia.Xml.XmlElement docTree = null;
        if (doc != null)
            docTree = doc.DocumentElement;
        if (docTree != null)
        {
            foreach (Dralavia.Xml.XmlNode node in docTree.ChildNodes)
            {
                if (node.NodeType == Dralavia.Xml.XmlNodeType.Element)
                {
                    // Elements with other names are ignored. Each slotprice element is read
                    // through its idx, ingame and premium attributes, each holding an integer.
                    if (node.Name == "slotprice")
                    {
                        Dralavia.Xml.XmlAttributeCollection attribs = node.Attributes;

                        Dralavia.Xml.XmlNode att = attribs.GetNamedItem("idx");
                        Int32 idx = Convert.ToInt32(att.InnerText);

                        CCCSlotPrice newPrice = new CCCSlotPrice();

                        att = attribs.GetNamedItem("ingame");
                        newPrice.m_Ingame = Convert.ToInt32(att.InnerText);

                        att = attribs.GetNamedItem("premium");
                        newPrice.m_Premium = Convert.ToInt32(att.InnerText);
                        // Dictionary.Add throws ArgumentException when two elements share an idx.
                        m_SlotPrices.Add(idx, newPrice);
                    }
                }
            }
        }
    }
}
