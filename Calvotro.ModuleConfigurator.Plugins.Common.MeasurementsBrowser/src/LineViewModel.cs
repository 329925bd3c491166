using System.Collections.Generic;
using System.Windows.Controls;

using Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// Line.
    /// </summary>
    public class LineViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LineViewModel"/> class.
        /// </summary>
        /// <param name="line">Source line.</param>
        public LineViewModel(Model.StackPanel line)
        {
            // The source panel is kept as given; Items and Grid are filled in afterwards by
            // whoever builds the line.
            Source = line;
        }

        /// <summary>
        /// Gets source line.
        /// </summary>
        public Model.StackPanel Source { get; }

        /// <summary>
        /// Gets or sets grid.
        /// </summary>
        public Grid Grid { get; set; }

        /// <summary>
        /// Gets or sets items of a line.
        /// </summary>
        public List<object> Items { get; set; }
    }
}
