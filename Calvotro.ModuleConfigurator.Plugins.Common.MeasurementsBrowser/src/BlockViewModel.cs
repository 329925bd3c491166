using System.Collections.Generic;

using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// Bloc.
    /// </summary>
    public class BlockViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BlockViewModel"/> class.
        /// </summary>
        /// <param name="block">Source bloc.</param>
        public BlockViewModel(Block block)
        {
            // Width limits of zero or less are exposed as null so the view applies no MinWidth or
            // MaxWidth at all; only a positive value constrains the block.
            Source = block;
        }

        /// <summary>
        /// Gets source bloc.
        /// </summary>
        public Block Source { get; }

        /// <summary>
        /// Gets bloc minimum width.
        /// </summary>
        public double? MinWidth => Source.MinWidth > 0 ? (double?)Source.MinWidth : null;

        /// <summary>
        /// Gets bloc maximum width.
        /// </summary>
        public double? MaxWidth => Source.MaxWidth > 0 ? (double?)Source.MaxWidth : null;

        /// <summary>
        /// Gets or sets items of a bloc.
        /// </summary>
        public List<object> Items { get; set; }
    }
}
