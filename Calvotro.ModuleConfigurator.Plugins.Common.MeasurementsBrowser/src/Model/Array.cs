/*
 * Expands an Array layout item into plain copies of its one child item. ParseToBlockItems
 * serializes that child, wrapped in a MeasurementBrowser, to XML once, then deserializes the XML
 * again for each iteration to get a separate copy. Shift then walks each copy, through StackPanel
 * and Block children, moving MeasurementParameter addresses and replacing 'var1' in descriptions
 * and header texts. Iterations, AddressIncrement, Var1Start and Var1Step are read as decimal, or
 * as hex when they start with "0x". Iterations of zero or less yields an empty list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model
{
    /// <summary>
    /// An item repeated Iterations times: each copy moves its parameters' addresses on by
    /// AddressIncrement and writes its number (Var1Start, then Var1Step more each time) in place
    /// of 'var1' in its texts.
    /// </summary>
    public class Array : Item
    {
        [XmlAttribute]
        public string Var1Start { get; set; }

        [XmlAttribute]
        public string Var1Step { get; set; }

        [XmlAttribute]
        public string AddressIncrement { get; set; }

        [XmlAttribute]
        public string Iterations { get; set; }

        [XmlElement(typeof(Block)), XmlElement(typeof(StackPanel)), XmlElement(typeof(Header)), XmlElement(typeof(MeasurementParameter)), XmlElement(typeof(Array))]
        public Item Item { get; set; }

        public List<Item> ParseToBlockItems()
        {
            var serializer = new XmlSerializer(typeof(MeasurementBrowser));
            var template = new StringWriter();
            serializer.Serialize(template, new MeasurementBrowser { Items = { Item } });

            var ret = new List<Item>();
            for (var i = 0; i < ParseNumber(Iterations); i++)
            {
                // A fresh deserialization on every pass gives a separate object graph, so the
                // in-place edits Shift makes never reach the other copies or the template.
                var copy = ((MeasurementBrowser)serializer.Deserialize(new StringReader(template.ToString()))).Items[0];
                // Example: Iterations "3", AddressIncrement "0x10", Var1Start "1", Var1Step "1"
                // give copies shifted by 0, 16 and 32, with 'var1' replaced by "1", "2" and "3".
                Shift(copy, i * ParseNumber(AddressIncrement), (ParseNumber(Var1Start) + i * ParseNumber(Var1Step)).ToString(CultureInfo.InvariantCulture));
                ret.Add(copy);
            }

            return ret;
        }

        private static void Shift(Item item, int addressIncrement, string var1)
        {
            switch (item)
            {
                case MeasurementParameter parameter:
                    // The address is hex without a prefix and is written back as at least four
                    // uppercase hex digits, so "0100" shifted by 16 becomes "0110".
                    parameter.Address = (int.Parse(parameter.Address, NumberStyles.AllowHexSpecifier) + addressIncrement).ToString("X4");
                    parameter.Description = parameter.Description?.Replace("'var1'", var1);
                    break;
                case Header header:
                    header.Text = header.Text?.Replace("'var1'", var1);
                    break;
                case StackPanel line:
                    line.Items.ForEach(x => Shift(x, addressIncrement, var1));
                    break;
                case Block block:
                    block.Items.ForEach(x => Shift(x, addressIncrement, var1));
                    break;
            }
        }

        /// <summary>
        /// Decimal, or hexadecimal with "0x".
        /// </summary>
        private static int ParseNumber(string text)
        {
            // Only a lowercase "0x" selects hex; any other text is parsed as an invariant-culture
            // decimal.
            return text.StartsWith("0x") ? int.Parse(text.Substring(2), NumberStyles.AllowHexSpecifier) : int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
