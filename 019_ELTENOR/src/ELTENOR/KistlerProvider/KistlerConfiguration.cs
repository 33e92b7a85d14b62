using System.Collections.Generic;
using System.Xml.Serialization;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// KistlerConfiguration class that matches the Kistler format of the DeviceConfiguration.xml file.
   /// </summary>
   [XmlRoot( ElementName = "Devices" )]
   public class KistlerConfiguration
   {
      /// <summary>
      /// Written as the xsi:noNamespaceSchemaLocation attribute on the "Devices" root element.
      /// </summary>
      [XmlAttribute( AttributeName = "noNamespaceSchemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance" )]
      public string Attr { get; set; } = "DeviceConfiguration.xsd";

      public string ConfigurationName { get; set; }

      /// <summary>
      /// Each device serializes as a repeated "Device" element, in the order added.
      /// </summary>
      [XmlElement( "Device" )]
      public List<KistlerDevice> Device { get; set; } = new List<KistlerDevice>();
   }

}
