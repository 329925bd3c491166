/*
 * Base for editor plugins that work against a host. SetHost stores the host and subscribes to
 * connection changes and to module-value changes of the alarm-logic parameter, forwarding them to
 * overridable hooks. SetParameters copies the parameters to edit. View builds its ContentControl
 * once and reuses it.
 */
using System.Collections.Generic;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	public abstract class NodeEditorBase : ViewModelBase, IPlugin
	{
		#region Private fields

		
		/// <summary>
		/// Last IsLockedAlarmLogic value passed on. It starts null, so the first module-value
		/// change with a non-null lock state fires AlarmLogicChanged.
		/// </summary>
		private bool? alarmLogicParameter;

		#endregion

		#region Properties

		public abstract string Name { get; }

		public virtual void SetHost(IHostSupervisor host)
		{
			this.Host = host;
			// These handlers are never removed, so each SetHost call adds another subscription.
			host.Communicator.ConnectionChanged += (s, e) => this.ConnectionChanged(e.IsConnected);
			if(host.ModuleConfiguration.AlarmLogicParameter != null)
			host.ModuleConfiguration.AlarmLogicParameter.ModuleValueOrCurrentValueChanged += (s, e) =>
			{
				// Changes to the current value alone are ignored; only a change of the module
				// value counts.
				if(!e.IsModuleValueChanged)
					return;

				// The hook fires only when the lock state differs from the last one seen.
				if (this.alarmLogicParameter != Host.ModuleConfiguration.IsLockedAlarmLogic)
				{
					this.AlarmLogicChanged(host.ModuleConfiguration.IsLockedAlarmLogic);
				}
				this.alarmLogicParameter = this.Host.ModuleConfiguration.IsLockedAlarmLogic;
				
			};
		}

		protected IHostSupervisor Host { get; set; }

		protected List<IParameter> Parameters { get; set; }

		protected virtual void ConnectionChanged(bool isConnected)
		{
			
		}

		protected virtual void AlarmLogicChanged(bool? isLocked)
		{
			
		}

		private ContentControl contentControl;

		public virtual Visual View
		{
			get
			{
				// The control is created on first read and the same instance is returned
				// afterwards.
				if (this.contentControl == null)
				{
					this.contentControl = new ContentControl
					{
						Focusable = true,
						Content = this
					};
					// An editor without a resource dictionary of its own adds none.
					var resourceDictionary = this.GetResourceDictionary();
					if (resourceDictionary != null)
						this.contentControl.Resources.MergedDictionaries.Add(resourceDictionary);
				}
				return this.contentControl;
			}
		}

		/// <summary>
		/// The items are copied into a new list, so later changes to the source sequence do not
		/// reach Parameters.
		/// </summary>
		public virtual void SetParameters(IEnumerable<IParameter> parameter)
		{
			this.Parameters = new List<IParameter>();
			this.Parameters.AddRange(parameter);
		}

		public virtual void Refresh()
		{
			
		}

		/// <summary>
		/// The default falls back to a full Refresh.
		/// </summary>
		public virtual void RefreshRefreshingParameters()
		{
			//If class not implement that function
			this.Refresh(); 
		}

		protected virtual ResourceDictionary GetResourceDictionary()
		{
			return null;
		}

		#endregion
	}
}
