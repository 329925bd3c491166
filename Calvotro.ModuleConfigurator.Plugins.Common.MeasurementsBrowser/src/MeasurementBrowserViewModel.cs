/*
 * Implements a plugin exported through MEF that shows live measurements laid out by an XML
 * description. SetParameters takes the layout text from the one parameter with non-blank
 * AdditionalInfo and deserializes it into a MeasurementBrowser model. It expands Array entries
 * with ParseArrayItems, turns the result into a tree of view models and collects every
 * MeasurementParameterViewModel into a flat list. Refresh reads all their registers in one request
 * and, on success, updates each value view on the UI dispatcher, so nothing is read until
 * SetParameters has built that list. The ConvertToFile command builds a sample layout in code and
 * saves it as XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model;
using Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Properties;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// Viewer of measurement browser.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class MeasurementBrowserViewModel : NodeEditorBase
    {
        /// <summary>
        /// Flat, document-order list of all parameter view models in Items. It stays null until
        /// SetParameters gets past deserialization, and Refresh does nothing while it is null.
        /// </summary>
        private List<MeasurementParameterViewModel> measurementParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementBrowserViewModel"/> class.
        /// </summary>
        [Localizable(true)]
        public MeasurementBrowserViewModel()
        {
            // Builds a fixed sample layout in code: an Array wrapping a block, then the same block
            // instance added again directly at the end.
            ConvertToFile = new RelayCommand(() =>
                                             {
                                                 var measurementBrowser = new MeasurementBrowser();
                                                 var block = new Model.Block();
                                                 measurementBrowser.Items.Add(
                                                     new Model.Array
                                                     {
                                                         Var1Start = "1",
                                                         Var1Step = "1",
                                                         AddressIncrement = "0x100",
                                                         Iterations = "4",
                                                         Item = block
                                                     });

                                                 // The first row holds a channel header and a
                                                 // parameter at address "0018"; one more header is
                                                 // appended to this same list further down.
                                                 var line = new List<Model.Item>
                                                            {
                                                                new Model.Header
                                                                {
                                                                    HorizontalAlignment = HorizontalAlignment.Stretch,
                                                                    Size = EHeaderSize.Max,
                                                                    Text = Resources.Channel + " 'var1'"
                                                                },
                                                                new Model.MeasurementParameter
                                                                {
                                                                    Address = "0018",
                                                                    DataType = "Ushort_b0",
                                                                    Description = Resources.ChannelOff,
                                                                    HorizontalAlignment = HorizontalAlignment.Right
                                                                }
                                                            };

                                                 block.Items.Add(new StackPanel { HorizontalAlignment = HorizontalAlignment.Stretch, Items = line });
                                                 block.Items.Add(
                                                     new Model.Header { HorizontalAlignment = HorizontalAlignment.Center, Size = EHeaderSize.Middle, Text = Resources.Setpoints });
                                                 // Adds four rows, i = 1 to 4, each with a header "1"
                                                 // to "4", a green LED for data type "Ushort_b4" at
                                                 // "0018" and a white text box for a float at "0028".
                                                 for (var i = 1; i <= 4; i++)
                                                 {
                                                     var stackPanelItems = new List<Model.Item>
                                                                           {
                                                                               new Model.Header { Size = EHeaderSize.Min, Text = i.ToString() },
                                                                               new Model.MeasurementParameter { Address = "0018", DataType = "Ushort_b4", Description = Resources.OverSetpoint + i.ToString(), ViewType = EViewType.GreenLed },
                                                                               new Model.MeasurementParameter { Address = "0028", DataType = "Float", Description = Resources.SetPointValue + i.ToString(), ViewType = EViewType.WhiteTextBox }
                                                                           };
                                                     block.Items.Add(new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, Items = stackPanelItems });
                                                 }

                                                 block.Items.Add(new Model.Header { HorizontalAlignment = HorizontalAlignment.Center, Text = Resources.Parameter });
                                                 block.Items.Add(
                                                     new Model.MeasurementParameter { Address = "0000", DataType = "Float", Description = Resources.MainParameterValue });
                                                 block.Items.Add(new Model.Header { HorizontalAlignment = HorizontalAlignment.Center, Text = Resources.ConstantCurrent });
                                                 block.Items.Add(
                                                     new Model.MeasurementParameter { Address = "0014", DataType = "Float", Description = Resources.SensorCurrent });

                                                 line.Add(new Model.Header { HorizontalAlignment = HorizontalAlignment.Center, Text = Resources.DacRange });

                                                 var measuresSensor = new List<Model.Item>
                                                                      {
                                                                          new Model.MeasurementParameter { Address = "0028", DataType = "Float", ViewType = EViewType.WhiteTextBox },
                                                                          new Model.MeasurementParameter { Address = "0028", DataType = "Float", ViewType = EViewType.WhiteTextBox }
                                                                      };
                                                 block.Items.Add(new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, Items = measuresSensor });

                                                 measurementBrowser.Items.Add(block);

                                                 // The serializer is built for the same root type
                                                 // that SetParameters deserializes, so the saved text
                                                 // has the shape that method reads.
                                                 var serializer = new XmlSerializer(typeof(MeasurementBrowser));
                                                 var writer = new StringWriter();
                                                 serializer.Serialize(writer, measurementBrowser);
                                                 // Writes to the user's documents folder, which a
                                                 // non-elevated session may write, and replaces any
                                                 // file already there.
                                                 File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "MeasurementBrowser.xml"), writer.ToString());
                                             });
        }

        /// <summary>
        /// Gets viever name.
        /// </summary>
        public override string Name => "MeasurementBrowser";

        /// <summary>
        /// Gets or sets convert to file command.
        /// </summary>
        public ICommand ConvertToFile { get; set; }

        /// <summary>
        /// Gets or sets items of a measurement viewer.
        /// </summary>
        public List<object> Items { get; set; }

        /// <summary>
        /// Sets parameters of a measurement viewer.
        /// </summary>
        /// <param name="parameter">Parameters.</param>
        [Localizable(true)]
        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            // The argument is enumerated below, so a null sequence is rejected with
            // ArgumentNullException before any work is done.
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            // Materializing once avoids enumerating the input twice, for the base call and for the
            // search below.
            var parameters = parameter as IParameter[] ?? parameter.ToArray();
            base.SetParameters(parameters);

            // Single throws InvalidOperationException when no parameter, or more than one, has
            // non-blank AdditionalInfo; this is outside the try, so the exception reaches the
            // caller.
            var content = parameters.Single(x => !string.IsNullOrWhiteSpace(x.AdditionalInfo)).AdditionalInfo;
            // Removes that default namespace declaration from the text before deserializing, so
            // the elements are read without it.
            content = content.Replace("xmlns=\"http://tempuri.org/ModuleTuningLayout.xsd\"", string.Empty);

            // Failures from deserialization or from building the view models, such as an unknown
            // ViewType, are shown as an error message instead of being thrown.
            try
            {
                // десериализация
                var xmlSerializer = new XmlSerializer(typeof(MeasurementBrowser));
                var reader = new StringReader(content);
                var measurementBrowser = (MeasurementBrowser)xmlSerializer.Deserialize(reader);

                // заполнение данных для отображения
                var blockItems = ParseArrayItems(measurementBrowser.Items);
                // Arrays must already be expanded here, because ConvertBlockItemsToViewModels has
                // no case for Model.Array and would drop it.
                Items = ConvertBlockItemsToViewModels(blockItems, Host);
                RaisePropertyChanged(nameof(Items));
                // A new list is built on each successful call, so parameters from a previous
                // layout are not refreshed again.
                measurementParameters = new List<MeasurementParameterViewModel>();
                GetRecursive(measurementParameters, Items);
            }
            catch (Exception e)
            {
                // XmlSerializer usually wraps the real cause in InnerException, so its message is
                // appended directly after the outer one, with no separator.
                var errorMessage = e.Message;
                if (e.InnerException != null)
                {
                    errorMessage += e.InnerException.Message;
                }

                Host.VisualController.ShowInfoMessage(new InfoMessageData(
                    Resources.DeserializationError + " MeasurementBrowser. " + errorMessage,
                    EInfoMessageType.Error,
                    EDelayType.None));
            }

            // Runs after both success and failure; after a failure with no earlier layout, the
            // list is still null and Refresh returns at once.
            Refresh();
        }

        /// <summary>
        /// Parse items to view models.
        /// </summary>
        /// <param name="items">Source items.</param>
        /// <param name="hostSupervisor">Host supervisor.</param>
        /// <returns>Items.</returns>
        public static List<object> ConvertBlockItemsToViewModels(List<Model.Item> items, IHostSupervisor hostSupervisor)
        {
            // Walks the model depth first and keeps the order: a Block holding a StackPanel of
            // [Header, MeasurementParameter] becomes a BlockViewModel whose Items hold one
            // LineViewModel with [HeaderViewModel, MeasurementParameterViewModel]. Items of any
            // type not listed below are skipped.
            var ret = new List<object>();
            foreach (var item in items)
            {
                switch (item)
                {
                    case Model.Header header:
                        ret.Add(new HeaderViewModel(header));
                        break;
                    case Model.StackPanel line:
                        ret.Add(new LineViewModel(line) { Items = ConvertBlockItemsToViewModels(line.Items, hostSupervisor) });
                        break;
                    case Model.MeasurementParameter mp:
                        // Each parameter view model looks up its data type, format and register in
                        // the host's module configuration when it is created.
                        ret.Add(new MeasurementParameterViewModel(mp, hostSupervisor));
                        break;
                    case Model.Block block:
                        ret.Add(new BlockViewModel(block) { Items = ConvertBlockItemsToViewModels(block.Items, hostSupervisor) });
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Обработать классы array.
        /// </summary>
        /// <param name="blockItems">Элементы.</param>
        /// <returns>Элементы.</returns>
        public List<Model.Item> ParseArrayItems(List<Model.Item> blockItems)
        {
            // Returns a new list with every Array replaced in place by the items from its
            // ParseToBlockItems, keeping all other items in order.
            var ret = new List<Model.Item>();
            foreach (var item in blockItems)
            {
                switch (item)
                {
                    case Model.Array array:
                        // The expanded items are added as they are, with no further pass over them
                        // by this method.
                        ret.AddRange(array.ParseToBlockItems());
                        break;
                    case Model.StackPanel line:
                        // StackPanel and Block are changed in place: their Items list is replaced
                        // by the expanded one, and the same object goes into the result.
                        line.Items = ParseArrayItems(line.Items);
                        ret.Add(line);
                        break;
                    case Model.Block block:
                        block.Items = ParseArrayItems(block.Items);
                        ret.Add(block);
                        break;
                    case Model.MeasurementParameter mp:
                        ret.Add(mp);
                        break;
                    case Model.Header h:
                        ret.Add(h);
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds every MeasurementParameterViewModel under blockItems to ret, depth first in
        /// document order, descending into lines and blocks; headers add nothing.
        /// </summary>
        private static void GetRecursive(ICollection<MeasurementParameterViewModel> ret, IEnumerable<object> blockItems)
        {
            foreach (var blockItem in blockItems)
            {
                switch (blockItem)
                {
                    case MeasurementParameterViewModel mp:
                        ret.Add(mp);
                        break;
                    case LineViewModel line:
                        GetRecursive(ret, line.Items);
                        break;
                    case BlockViewModel block:
                        GetRecursive(ret, block.Items);
                        break;
                }
            }
        }

        /// <summary>
        /// Refresh data.
        /// </summary>
        public override void Refresh()
        {
            // Refresh can be called before SetParameters, or after it failed; with no parameter
            // list there is nothing to read.
            if (measurementParameters == null)
            {
                return;
            }

            // Every register is read in one high-priority request; a parameter whose Register
            // stayed null is passed along as null.
            Host.Communicator.BeginRead(
                measurementParameters.Select(x => x.Register),
                ECommunicatorRequestPriority.High,
                result =>
                {
                    // A read that does not complete with success leaves every value view showing
                    // its last value.
                    if (result.State == ECommunicatorRequestState.CompletedWithSuccess)
                    {
                        // BeginInvoke queues the updates on the UI thread without waiting, because
                        // value views raise property changes that bound controls handle there.
                        Host.VisualController.Dispatcher.BeginInvoke((Action)(() => measurementParameters.ForEach(x => x.ValueView.Update())));
                    }
                });
        }

        /// <summary>
        /// Get resource dictionary of the measurement browser view.
        /// </summary>
        /// <returns>Resource dictionary.</returns>
        protected override ResourceDictionary GetResourceDictionary()
        {
            // The view is a resource dictionary built around this instance.
            return new MeasurementsBrowserView(this);
        }
    }
}
