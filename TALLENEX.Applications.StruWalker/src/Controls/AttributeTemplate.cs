/*
 * Saves and loads a named set of template components as XML, each component pairing a template
 * item with a colour and a transparency byte. Write builds an AttributeTemplate element with a
 * Components list and saves it, named after the template plus .xml, in a fixed user folder under
 * the common application data path. Read parses that layout back and loads each component's item
 * from a separate user item folder, using the component's name as the file name.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Drawing;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class AttributeTemplate
    {
        private string mTemplateName = string.Empty;
        private List<AttributeTemplateComponent> mListOfComponents = new List<AttributeTemplateComponent>();

        private string userAttTemplatesFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Brightfield Steelworks\BIMReview\AttributeTemplates\User");
        private string userAttTemplateItemsFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Brightfield Steelworks\BIMReview\AttributeTemplateItems\User");

        public AttributeTemplate()
        {
        }

        /// <summary>
        /// Copies the components into this template's own list, so later changes to the passed list
        /// are not seen here.
        /// </summary>
        public AttributeTemplate(List<AttributeTemplateComponent> components)
        {
            foreach (AttributeTemplateComponent atic in components)
            {
                this.ListOfComponents.Add(atic);
            }
        }

        public void Write()
        {
            XElement attributeTemplate = new XElement("AttributeTemplate");
            attributeTemplate.Add(new XAttribute("Name", this.mTemplateName));

            XElement components = new XElement("Components");
            foreach (AttributeTemplateComponent atc in this.mListOfComponents)
            {
                XElement component = new XElement("Component");
                component.Add(new XAttribute("Name", atc.AttributeTemplateItem.ItemName));
                // Stored as the signed ARGB integer in decimal; opaque red, 0xFFFF0000, is written
                // as -65536.
                component.Add(new XAttribute("Colour", atc.Colour.ToArgb().ToString()));
                component.Add(new XAttribute("Transparency", atc.Transparency));
                components.Add(component);
            }

            attributeTemplate.Add(components);

            // The folder is created on the first write, and saving replaces any file with the same
            // template name.
            if (!Directory.Exists(this.userAttTemplatesFolder))
            {
                Directory.CreateDirectory(this.userAttTemplatesFolder);
            }
            attributeTemplate.Save(Path.Combine(this.userAttTemplatesFolder, this.mTemplateName + ".xml"));
        }

        /// <summary>
        /// Appends to the existing component list rather than replacing it, so reading into a used
        /// instance accumulates components. A missing Name, Components, Colour or Transparency node
        /// throws NullReferenceException, and numbers that cannot be parsed throw FormatException
        /// or OverflowException.
        /// </summary>
        public void Read(string filePath)
        {
            XElement attributeTemplate = XElement.Load(filePath);
            this.mTemplateName = attributeTemplate.Attribute("Name").Value;
            foreach (XElement component in attributeTemplate.Element("Components").Elements())
            {
                AttributeTemplateItem attItem = new AttributeTemplateItem();
                // Each item is loaded from its own file, whose path is built from the component's
                // Name attribute.
                attItem.Read(this.userAttTemplateItemsFolder + @"\" + component.Attribute("Name").Value + ".xml");

                AttributeTemplateComponent atc = new AttributeTemplateComponent();
                atc.AttributeTemplateItem = attItem;
                atc.Colour = Color.FromArgb(int.Parse(component.Attribute("Colour").Value));
                atc.Transparency = byte.Parse(component.Attribute("Transparency").Value);

                this.mListOfComponents.Add(atc);
            }
        }

        public string TemplateName
        {
            get { return this.mTemplateName; }
            set { this.mTemplateName = value; }
        }

        public List<AttributeTemplateComponent> ListOfComponents
        {
            get { return this.mListOfComponents; }
            set { this.mListOfComponents = value; }
        }
    }

    public class AttributeTemplateComponent
    {
        private AttributeTemplateItem mAttributeTemplateItem;
        private Color mColour;
        private byte mTransparency;

        public AttributeTemplateComponent()
        {
        }

        public AttributeTemplateItem AttributeTemplateItem
        {
            get { return this.mAttributeTemplateItem; }
            set { this.mAttributeTemplateItem = value; }
        }

        public Color Colour
        {
            get { return this.mColour; }
            set { this.mColour = value; }
        }

        public byte Transparency
        {
            get { return this.mTransparency; }
            set { this.mTransparency = value; }
        }
    }
}
