using System.Windows;

using Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// Header.
    /// </summary>
    public class HeaderViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderViewModel"/> class.
        /// </summary>
        /// <param name="header">Source header.</param>
        public HeaderViewModel(Header header)
        {
            Source = header;
        }

        /// <summary>
        /// Gets source header.
        /// </summary>
        public Header Source { get; }

        /// <summary>
        /// Gets header font size.
        /// </summary>
        public double FontSize
        {
            get
            {
                // Each EHeaderSize maps to a font size in points: Min 12, Middle 14, Max 16; any
                // other value falls back to 12.
                switch (Source.Size)
                {
                    case EHeaderSize.Min:
                        return 12;
                    case EHeaderSize.Middle:
                        return 14;
                    case EHeaderSize.Max:
                        return 16;
                    default:
                        return 12;
                }
            }
        }

        /// <summary>
        /// Gets header font weight.
        /// </summary>
        public FontWeight FontWeight
        {
            get
            {
                // Only Max headers are bold; Min, Middle and unknown sizes stay normal weight.
                switch (Source.Size)
                {
                    case EHeaderSize.Min:
                        return FontWeights.Normal;
                    case EHeaderSize.Middle:
                        return FontWeights.Normal;
                    case EHeaderSize.Max:
                        return FontWeights.Bold;
                    default:
                        return FontWeights.Normal;
                }
            }
        }
    }
}
