/*
 * Base for plugin widgets built around a communicator. Subclasses supply the communicator, title,
 * name and resource dictionary. View hosts the widget as the content of a ContentControl that
 * carries those resources. InitializeCommunicatorWidget applies a settings string to the
 * communicator's properties by reflection and then asks the widget to refresh its view.
 */
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
	using System;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	public abstract class CommunicatorWidgetBase : ViewModelBase, IPlugin
	{
		#region Properties

		public abstract ICommunicator Communicator { get; }

		public abstract string Title { get; }

		public abstract string Name { get; }

		protected abstract ResourceDictionary GetResourceDictionary();

        public virtual ECommunicatorWidgetMode DisplayMode { get; set; }

		/// <summary>
		/// Each read creates a new ContentControl and calls GetResourceDictionary again, so callers
		/// should keep the returned visual.
		/// </summary>
		public virtual Visual View
		{
			get
			{
				ContentControl contentControl = new ContentControl
				{
					Focusable = false,
					Content = this
				};
				contentControl.Resources.MergedDictionaries.Add(this.GetResourceDictionary());
				return contentControl;
			}
		}

		#endregion

		#region Constructors

		protected CommunicatorWidgetBase()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Settings are parsed as "Name=Value" pairs separated by ';'. For "Parity=None;
		/// BaudRate=9600", an enum property is set with Enum.Parse and any other property with
		/// Convert.ChangeType, which uses the current culture. Empty items, unknown property names,
		/// items without '=', and values that fail conversion are skipped silently. Text after a
		/// second '=' is dropped. UpdateView runs in every case, even when Settings is empty.
		/// </summary>
		public static void InitializeCommunicatorWidget(CommunicatorWidgetBase communicatorWidget, ICommunicationInfo communicationInfo)
		{
			if (!string.IsNullOrEmpty(communicationInfo.Settings))
			{
				string[] communicatorSettings = communicationInfo.Settings.Split(';');
				foreach (string item in communicatorSettings)
				{
					if(string.IsNullOrEmpty(item))
						continue;

					try
					{
						string parameterName = item.Split('=')[0].Trim(' ');
						string parameterValue = item.Split('=')[1].Trim(' ');

						PropertyInfo propInfo = communicatorWidget.Communicator.GetType().GetProperty(parameterName);
						if (propInfo != null)
						{
							bool converted = false;
							object convertedValue = null;
							// Enum parsing is tried first and is case-sensitive. It also accepts a
							// numeric string. If it fails, ChangeType gets a chance.
							if (propInfo.PropertyType.IsEnum)
							{
								try
								{
									convertedValue = Enum.Parse(propInfo.PropertyType, parameterValue);
									converted = true;
								}
								catch
								{
									
								}
							}
							if (!converted)
							{
								try
								{
									convertedValue = Convert.ChangeType(parameterValue, propInfo.PropertyType);
									converted = true;
								}
								catch
								{
									
								}
							}
							if (converted)
                            {
                                propInfo.SetValue(communicatorWidget.Communicator, convertedValue, null);
							}
						}
					}
					catch
					{
						
					}
				}
			}
			communicatorWidget.UpdateView();
		}

		/// <summary>
		/// The default does nothing. Subclasses override it to show the values just applied to the
		/// communicator.
		/// </summary>
		public virtual void UpdateView()
		{
			
		}
		#endregion
	}
}
