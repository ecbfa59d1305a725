/*
 * Gives XmlAnchorpointManager a document built in memory and checks its two lookups. The lookup by
 * component id returns a list, and the lookup by anchorpoint id throws NotFoundException for an id
 * that is not in the document.
 */
using System.Collections.Generic;
using Dralavia.Xml;
using Xunit;

namespace CannonCracker.Tests
{
    public class XmlManagerTests
    {
        [Fact]
        public void AnchorpointsAreReadFromTheirXmlDocument()
        {
            XmlDocument document = new XmlDocument();
            // The first anchorpoint fills every field. The second gives only its id, base type and
            // component, and GetById(5) shows it still loads without the other elements.
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<anchorpoints>\r\n"
                + "<anchorpoint><id_anchorpoint>4</id_anchorpoint><base_type>Core</base_type><orientation>Vertical</orientation>"
                + "<id_component>7</id_component><offset_x>1.5</offset_x><offset_y>-2</offset_y>"
                + "<attach_types><attach_type>WallBase</attach_type><attach_type>Weapon</attach_type></attach_types></anchorpoint>\r\n"
                + "<anchorpoint><id_anchorpoint>5</id_anchorpoint><base_type>General</base_type><id_component>8</id_component></anchorpoint>\r\n"
                + "</anchorpoints>");
            XmlAnchorpointManager manager = new XmlAnchorpointManager();
            manager.Document = document;

            // Only anchorpoint 4 carries component 7, so the list holds a single entry.
            IList<CCCEditableAnchorpoint> anchorpoints = manager.GetByComponentId(7);

            Assert.Single(anchorpoints);
            CCCEditableAnchorpoint anchorpoint = anchorpoints[0];
            Assert.Equal(4, anchorpoint.Id);
            Assert.Equal(AnchorpointType.Core, anchorpoint.BaseType);
            Assert.Equal(AnchorpointOrientation.Vertical, anchorpoint.Orientation);
            Assert.Equal(1.5f, anchorpoint.OffsetX);
            Assert.Equal(-2f, anchorpoint.OffsetY);
            // The attach types come back in the order of their elements in the document.
            Assert.Equal(new[] { AnchorpointType.WallBase, AnchorpointType.Weapon }, anchorpoint.AttachTypes);
            Assert.Equal(8, manager.GetById(5).ComponentId);
            // Id 6 is in no anchorpoint, so the lookup throws rather than returning null.
            Assert.Throws<NotFoundException>(() => manager.GetById(6));
        }
    }
}
