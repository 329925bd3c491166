/*
 * Runs a step-by-step calibration and test wizard for one channel of an MK11 module. The view
 * handles page changes based on the page being left: it switches the channel's test mode on and
 * off, blocks leaving step three while the calibration minimum is out of range, pushes DAC codes,
 * and finally applies the edited values. The view model is exported as a plugin. SetParameters
 * picks the channel and calls DownloadStaticValues, which fills the nine parameter fields;
 * DoFinishActions needs those fields, so it depends on that load having run while connected.
 * Connection and alarm-lock changes recompute whether the form is enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calvotro.ModuleConfigurator.Common.Styles;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.MK11.MK11CalibrationTest.Properties;

namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11CalibrationTest
{
	/// <summary>
	/// Логика взаимодействия для MK11CalibrationTestView.xaml
	/// </summary>
	public partial class MK11CalibrationTestView : UserControl
	{
		/// <summary>
		/// Assigned before InitializeComponent, so the view model is already set while the markup
		/// loads.
		/// </summary>
		public MK11CalibrationTestViewModel ViewModel { get; }

		public MK11CalibrationTestView(MK11CalibrationTestViewModel viewModel)
		{
			ViewModel = viewModel;
			InitializeComponent();
		}

		/// <summary>
		/// Decisions use the title of the page being left (OldIndex), not the page being entered. A
		/// page whose title matches none of the resource strings triggers no action.
		/// </summary>
		private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
		{
			var wizard = (Wizard) sender;
			var viewModel = (MK11CalibrationTestViewModel) wizard.DataContext;
			var pageTitle = wizard.WizardPages[e.OldIndex].Title;

			if (e.MovePageIndexType == EMovePageIndexType.Next) // Обработка кнопки ВПЕРЕД
			{
				// Moving forward from step two starts test mode for this channel.
				if (pageTitle == Properties.Resources.TitleStepTwo) // Начало экрана вторых настроек.
				{
					viewModel.CalibrTestOnOff(true);
				}

				if (pageTitle == Properties.Resources.TitleStepThree) // Обработка кнопки ВПЕРЕД выбора
				{
					// Reading CurrMinMaxCalibrIsValid also shows the error text briefly. Setting
					// Canceled keeps the wizard on step three.
					if (!viewModel.CurrMinMaxCalibrIsValid)
					{
						e.Canceled = true;
					}
				}

				if (pageTitle == Properties.Resources.TitleStepFour) // Выставляем минимум из калибровки
				{
					// Sends the chosen minimum code again when leaving step four, although the
					// MinCapValue setter already wrote it on every change.
					viewModel.WriteDacDirectData(viewModel.MinCapValue);
				}

				if (pageTitle == Properties.Resources.TitleStepFive) // Выставляем максимум из калибровки
				{
					viewModel.WriteDacDirectData(viewModel.MaxCapValue);
				}

				if (pageTitle == Properties.Resources.TitleStepSeven) // Выходим из состояния "задание тестового сигнала"
				{
					viewModel.CalibrTestOnOff(false);
				}

				if (pageTitle == Properties.Resources.TitleStepEight) // Запись параметров в модуль.
				{
					viewModel.DoFinishActions();
				}
			}

			// Going back after finishing also applies the values, just as moving forward from step
			// eight does.
			if (e.MovePageIndexType == EMovePageIndexType.BackAfterFinish) // Обработка кнопки НАЗАД
			{
				viewModel.DoFinishActions();
			}

		}
	}

	[Export(typeof(IPlugin))]
	public class MK11CalibrationTestViewModel : NodeEditorBase
	{
		/// <summary>
		/// These codes are the byte values stored in the TestEnabled parameter, and
		/// TestEnabledModeSource matches on them.
		/// </summary>
		private const byte TEST_DISABLED_CODE = 0;
		private const byte WITHOUT_ADJUSTMENT_PARAMETERS_CODE = 1;
		private const byte FULL_ACCESS_CODE = 2;

		private Interfaces.Configurations.IParameter currMaxParam;
		private double currMaxValue;
		private Visibility currMinMaxCalibrNotValidTextVisibility;
		private Interfaces.Configurations.IParameter currMinParam;
		private Interfaces.Configurations.IParameter currTestMaxParam;
		private Interfaces.Configurations.IParameter currTestMinParam;
		private ushort maxCapValue;
		private Interfaces.Configurations.IParameter maxTestCapValueParam;
		private Interfaces.Configurations.IParameter minCalibrParam;
		private ushort minCapValue;
		private Interfaces.Configurations.IParameter minTestCapValueParam;
		private Interfaces.Configurations.IParameter minTestOnParam;
		private Tuple<byte, string> testEnabledMode;
		private Interfaces.Configurations.IParameter testEnabledParam;

		public MK11CalibrationTestViewModel()
		{
			CurrMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
		}

		#region Properties

		public double MinCalibrValue { get; set; }
		public double CurrMinValue { get; set; }

		/// <summary>
		/// Every assignment recomputes MinCalibrValue as 20% of the maximum, rounded to two
		/// decimals. For example, 12.34 gives 2.468, which rounds to 2.47.
		/// </summary>
		public double CurrMaxValue
		{
			get { return currMaxValue; }
			set
			{
				currMaxValue = value;
				MinCalibrValue = Math.Round(currMaxValue * 0.2, 2);
				RaisePropertyChanged(nameof(MinCalibrValue));
			}
		}

		/// <summary>
		/// Every assignment sends the code to the module at once through WriteDacDirectData, not
		/// only when the wizard finishes.
		/// </summary>
		public ushort MinCapValue
		{
			get { return minCapValue; }
			set
			{
				minCapValue = value;
				WriteDacDirectData(minCapValue);
				RaisePropertyChanged(nameof(MinCapValue));
			}
		}

		public ushort MaxCapValue
		{
			get { return maxCapValue; }
			set
			{
				maxCapValue = value;
				WriteDacDirectData(maxCapValue);
				RaisePropertyChanged(nameof(MaxCapValue));
			}
		}

		public bool IsCalibrationEnable { get; private set; }

		public string StartPageInstruction
		{
			get
			{
				// Shows the unavailable text unless the module is connected and IsLockedAlarmLogic
				// is exactly true; a null value counts as unlocked.
				if (!Host.Communicator.IsConnected || Host.ModuleConfiguration.IsLockedAlarmLogic != true)
				{
					return Resources.CalibrIsNotUnable;
				}

				return Resources.SubTitleStepOne;
			}
		}

		public int ChannelNumber { get; private set; }

		/// <summary>
		/// Valid only when CurrMinValue &lt;= MinCalibrValue &lt; CurrMaxValue. With min 4 and max
		/// 20, a value of 4 passes and 20 fails. On failure, the getter shows the error text and a
		/// background task hides it again after 1.5 seconds.
		/// </summary>
		public bool CurrMinMaxCalibrIsValid
		{
			get
			{
				if (MinCalibrValue < CurrMaxValue && MinCalibrValue >= CurrMinValue)
				{
					return true;
				}

				CurrMinMaxCalibrNotValidTextVisibility = Visibility.Visible;
				System.Threading.Tasks.Task.Factory.StartNew(() =>
					{
						System.Threading.Thread.Sleep(1500);
						CurrMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
					}
				);

				return false;
			}
		}

		public Visibility CurrMinMaxCalibrNotValidTextVisibility
		{
			get { return currMinMaxCalibrNotValidTextVisibility; }
			set
			{
				currMinMaxCalibrNotValidTextVisibility = value;
				RaisePropertyChanged(nameof(CurrMinMaxCalibrNotValidTextVisibility));
			}
		}

		public double CurrMinTestValue { get; set; }

		public double CurrMaxTestValue { get; set; }

		public double CurrentTestOn { get; set; }

		/// <summary>
		/// Item1 holds the code used for lookups and Item2 holds the display text; list order is
		/// the order shown.
		/// </summary>
		public List<Tuple<byte, string>> TestEnabledModeSource { get; } = new List<Tuple<byte, string>>
		{
			new Tuple<byte, string>(TEST_DISABLED_CODE, Resources.TestDisabled),
			new Tuple<byte, string>(WITHOUT_ADJUSTMENT_PARAMETERS_CODE, Resources.WithoutAdjustmentParameters),
			new Tuple<byte, string>(FULL_ACCESS_CODE, Resources.FullAccess)
		};

		public Tuple<byte, string> TestEnabledMode
		{
			get { return testEnabledMode; }
			set
			{
				testEnabledMode = value;
				RaisePropertyChanged(nameof(TestEnabledMode));
			}
		}

		#endregion

		/// <summary>
		/// Looks only in this editor's Parameters. If no DacDirectData parameter exists, nothing is
		/// written.
		/// </summary>
		public void WriteDacDirectData(ushort value)
		{
			var parameter = Parameters.Find(x => x.Tag == "DacDirectData");

			if (parameter == null)
			{
				return;
			}

			parameter.CurrentValue = value;
			Host.Communicator.Write(new List<Interfaces.Configurations.IRegister> { parameter.Register });
		}

		/// <summary>
		/// The command tag combines a prefix with ChannelNumber. For example, channel 2 uses
		/// TestOnChannel2 to switch on and TestOffAllChannel2 to switch off.
		/// </summary>
		public void CalibrTestOnOff(bool isOn)
		{
			Interfaces.Configurations.IModuleCommand command;

			if (isOn)
			{
				command = Host.ModuleConfiguration.ModuleCommands.ToList().Find(x => x.Tag == "TestOnChannel" + ChannelNumber);
			}
			else
			{
				command = Host.ModuleConfiguration.ModuleCommands.ToList().Find(x => x.Tag == ("TestOffAllChannel" + ChannelNumber));
			}

			Host.Communicator.Write(new List<Interfaces.Configurations.IRegister> { command.Register }, true);
		}

		void DownloadStaticValues()
		{
			// While disconnected, the fields keep whatever they held before.
			if (!Host.Communicator.IsConnected)
			{
				return;
			}
			
			// Each tag embeds the channel and the channel plus five. For channel 1 this gives
			// RangeCurrMin10600, and for channel 2 it gives RangeCurrMin20700.
			var tag = string.Format("RangeCurrMin{0}0{1}00", ChannelNumber, ChannelNumber + 5);
			currMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			tag = string.Format("RangeCurrMax{0}0{1}04", ChannelNumber, ChannelNumber + 5);
			currMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			tag = string.Format("CurrMinCalibr{0}0{1}08", ChannelNumber, ChannelNumber + 5);
			minCalibrParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			tag = string.Format("TestEnabled{0}0{1}3C", ChannelNumber, ChannelNumber + 5);
			testEnabledParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			tag = string.Format("DacTestMin{0}0{1}38", ChannelNumber, ChannelNumber + 5);
			minTestCapValueParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			tag = string.Format("DacTestMax{0}0{1}3A", ChannelNumber, ChannelNumber + 5);
			maxTestCapValueParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			tag = string.Format("CurrTestMin{0}0{1}28", ChannelNumber, ChannelNumber + 5);
			currTestMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			tag = string.Format("CurrTestMax{0}0{1}2C", ChannelNumber, ChannelNumber + 5);
			currTestMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			tag = string.Format("CurrTestON{0}0{1}24", ChannelNumber, ChannelNumber + 5);
			minTestOnParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

			var readParameters = new List<Interfaces.Configurations.IParameter>
			{
				currMinParam,
				currMaxParam,
				minCalibrParam,
				testEnabledParam,
				minTestCapValueParam,
				maxTestCapValueParam,
				currTestMinParam,
				currTestMaxParam,
				minTestOnParam
			};


			// Reads only parameters that have no value yet; parameters that already hold a value
			// keep it without a fresh read. After the read, Convert turns a still-null value into
			// 0.
			Host.Communicator.Read(readParameters.FindAll(x => x.CurrentValue == null)
				.Select(x => x.Register));

			CurrMinValue = Convert.ToDouble(currMinParam.CurrentValue);
			// Assigns the backing field instead of the property, so the MinCalibrValue read on the
			// next line is not replaced by the 20% rule.
			currMaxValue = Convert.ToDouble(currMaxParam.CurrentValue);
			MinCalibrValue = Convert.ToDouble(minCalibrParam.CurrentValue);

			if (testEnabledParam.CurrentValue != null)
			{
				// A stored code that matches no entry leaves TestEnabledMode unchanged.
				var testEnabledModeSource = TestEnabledModeSource.Find(x => x.Item1 == (byte) testEnabledParam.CurrentValue);
				if (testEnabledModeSource != null) 
					TestEnabledMode = testEnabledModeSource;
			}

			// Assigns the backing fields so that loading sends no DAC writes to the module.
			minCapValue = Convert.ToUInt16(minTestCapValueParam.CurrentValue);
			maxCapValue = Convert.ToUInt16(maxTestCapValueParam.CurrentValue);

			CurrMinTestValue = Convert.ToDouble(currTestMinParam.CurrentValue);
			CurrMaxTestValue = Convert.ToDouble(currTestMaxParam.CurrentValue);
			CurrentTestOn = Convert.ToDouble(minTestOnParam.CurrentValue);

			// These properties and fields were set without notification, so the bindings are
			// refreshed here in one pass.
			RaisePropertyChanged(nameof(CurrMinTestValue));
			RaisePropertyChanged(nameof(CurrMaxTestValue));
			RaisePropertyChanged(nameof(CurrentTestOn));
			RaisePropertyChanged(nameof(TestEnabledMode));
			RaisePropertyChanged(nameof(TestEnabledModeSource));
			RaisePropertyChanged(nameof(CurrMinValue));
			RaisePropertyChanged(nameof(CurrMaxValue));
			RaisePropertyChanged(nameof(MinCalibrValue));
			RaisePropertyChanged(nameof(MinCapValue));
			RaisePropertyChanged(nameof(MaxCapValue));
		}

		/// <summary>
		/// Copies edited values into the parameter objects, rounding floating values to two
		/// decimals and storing them as float; for example, 4.126 becomes 4.13f. DAC codes are
		/// stored as ushort. No Communicator call is made here.
		/// </summary>
		public void DoFinishActions()
		{
			minCalibrParam.CurrentValue = (float)Math.Round(MinCalibrValue, 2);
			currMinParam.CurrentValue = (float)Math.Round(CurrMinValue, 2);
			currMaxParam.CurrentValue = (float)Math.Round(CurrMaxValue, 2);

			minTestCapValueParam.CurrentValue = minCapValue;
			maxTestCapValueParam.CurrentValue = maxCapValue;

			currTestMinParam.CurrentValue = (float)Math.Round(CurrMinTestValue, 2);
			currTestMaxParam.CurrentValue = (float)Math.Round(CurrMaxTestValue, 2);
			minTestOnParam.CurrentValue = (float)Math.Round(CurrentTestOn, 2);

			// When no mode is selected, the TestEnabled parameter keeps its previous value.
			if (TestEnabledMode != null)
			{
				testEnabledParam.CurrentValue = TestEnabledMode.Item1;	
			}
			
			Host.VisualController.ShowMessageBox(Resources.CalibrationDataChanged, 
				MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, null);
		}
		
		private void SetEnableCalibrationForm()
		{
			// Uses the same condition as StartPageInstruction, and both notifications are raised
			// together so the instruction text and the enabled flag stay consistent.
			IsCalibrationEnable = Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true;

			RaisePropertyChanged(nameof(StartPageInstruction));
			RaisePropertyChanged(nameof(IsCalibrationEnable));
		}

		#region Overrides of NodeEditorBase

		public override string Name => "MK11CalibrationTest";

		protected override void ConnectionChanged(bool isConnected)
		{
			// On connect, values are reloaded before the enabled state is recomputed; on
			// disconnect, only the enabled state is recomputed.
			if (isConnected)
			{
				DownloadStaticValues();
			}

			SetEnableCalibrationForm();
		}

		protected override void AlarmLogicChanged(bool? isLocked)
		{
			SetEnableCalibrationForm();
		}

		/// <summary>
		/// Each read creates a new view bound to this same view model.
		/// </summary>
		public override Visual View => new MK11CalibrationTestView(this);

		public override void SetParameters(IEnumerable<Interfaces.Configurations.IParameter> parameter)
		{
			base.SetParameters(parameter);
			// The channel is 1 when the first parameter's path contains Channel1 and 2 otherwise,
			// so Parameters must hold at least one entry. ChannelNumber must be set before
			// DownloadStaticValues, which builds its tags from it.
			ChannelNumber = Parameters[0].TagsPath.Contains("Channel1") ? 1 : 2;
			RaisePropertyChanged(nameof(ChannelNumber));
			
			DownloadStaticValues();
		}

		/// <summary>
		/// Does nothing; values reload only through SetParameters and connection changes.
		/// </summary>
		public override void Refresh() { }

		#endregion
	}
}
