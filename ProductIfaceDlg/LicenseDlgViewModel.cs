/*
 * Exposes the license state held by a LicenseData object to a WPF license dialog, and drives
 * activation, deactivation, checkout, checkin and server rescans through native ProductLevels.dll
 * calls. InitLicenseDlgVM must run first; until then most properties return defaults. Most
 * properties are computed from LicData, CommonData and m_soloData rather than stored, so every
 * action ends with UpdateLicenseFields, which raises change notifications for all of them.
 * LicensingChangeType and LicensingHasChanged record what the user changed, and these decide the
 * run button text and whether the dialog can be cancelled. ScanAndRefreshLicenses scans on a
 * worker task and sends the list refresh back to the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using GarreTro;
using ProductIfaceDlg.Properties;

namespace ProductIfaceDlg
{
	#region Model/Data Binding ...
	/// <summary>
	/// Computed properties have no change tracking of their own, so any code that changes LicData
	/// or m_soloData must call UpdateLicenseFields or UpdateSOLOFields afterwards, or the bound
	/// controls will show stale values.
	/// </summary>
	public class LicenseDlgViewModel : ObservableObject
	{
		#region Enumeration block ...
		/// <summary>
		/// Kinds of licensing change. The LicensingChangeType setter only lets the value move
		/// forward from None, or from CheckoutState to ActiveLicense.
		/// </summary>
		public enum ChangeType
		{
			None,
			CheckoutState,
			ActiveLicense,
		}

		/// <summary>
		/// Explicit values 0 to 4. CurrentPage uses them to decide which license sources count as
		/// runnable, and whether the SOLO selection applies.
		/// </summary>
		public enum ActivePage
		{
			Main = 0,
			Licenses = 1,
			USB = 2,
			SOLO = 3,
			CLM = 4,
		}
		#endregion

		#region SupportClasses block

		public delegate void TerminateDialog();
		/// <summary>
		/// Starts with an empty delegate, so invoking the event never needs a null check.
		/// </summary>
		public event TerminateDialog OnTerminateDialog = delegate {};

		/// <summary>
		/// Null until InitLicenseDlgVM runs. DoActivate reads the password straight from this
		/// control when it runs.
		/// </summary>
		private PasswordBox m_passwordCtrl = null;

		/// <summary>
		/// Taken from data.SD in InitLicenseDlgVM, and assigned again from CommonData.SD after each
		/// successful activate, deactivate, checkout or checkin refresh.
		/// </summary>
		private SOLOData? m_soloData = null;
		private ChangeType m_propLicensingChangeType = ChangeType.None;
		
		private bool m_propLicensingHasChanged = false;
		private bool m_propHasSOLOPassword = false;
		private bool m_propIsReloading = false;
		private bool m_propIsActivating = false;
		private bool m_propIsDeactivating = false;
		private string m_propSOLOLicenseId = string.Empty;
		/// <summary>
		/// True only inside InitLicenseDlgVM. While it is set, the CLMIsLocal, CLMIsNetwork and
		/// CLMHost setters skip host changes, scans and refreshes.
		/// </summary>
		private bool m_initializingCLMIsLocal = false;
		/// <summary>
		/// Set while the local/network setters assign CLMHost. This stops the CLMHost setter from
		/// saving "localhost" as the remembered network host and from starting a second scan.
		/// </summary>
		private bool m_changingCLMLocalState = false;
		/// <summary>
		/// Last host entered for network mode. CLMIsNetwork puts it back when the user switches
		/// away from local mode and back again.
		/// </summary>
		private string m_tempCLMHost = "localhost";

		private bool m_propCLMIsLocal = false;
		private bool m_propCLMIsNetwork = false;
		/// <summary>
		/// The dialog opens on the Licenses page unless the view assigns CurrentPage.
		/// </summary>
		private ActivePage m_propCurrentPage = ActivePage.Licenses;
		#endregion

		#region Constructor
		public LicenseDlgViewModel()
		{
		}
		#endregion

		#region Properties ...
		public ILicenseData CommonData { get; private set; }
		public LicenseData LicData { get; private set; }

		public ObservableCollection<LicenseInfo> Licenses => LicData?.Licenses;
		public ObservableCollection<LicenseInfo> LicensesUSB => LicData?.LicensesUSB;
		public ObservableCollection<LicenseInfo> LicensesCLM => LicData?.LicensesCLM;

		public ChangeType LicensingChangeType
		{
			get => m_propLicensingChangeType;
			set
			{
				// The value can only move forward. From None it accepts any value; from
				// CheckoutState it accepts only ActiveLicense; once ActiveLicense it never
				// changes. For example, ActiveLicense followed by CheckoutState leaves
				// ActiveLicense. The setter raises no notification, so callers refresh bindings
				// themselves.
				if ((m_propLicensingChangeType != value) &&
					((m_propLicensingChangeType == ChangeType.None) ||
					 ((m_propLicensingChangeType == ChangeType.CheckoutState) && (value == ChangeType.ActiveLicense))))
				{
					m_propLicensingChangeType = value;
				}
			}
		}

		public bool LicensingHasChanged
		{
			get => m_propLicensingHasChanged;
			set
			{
				// The dependent notifications fire only when the stored value actually changes.
				if (SetProperty(ref m_propLicensingHasChanged, value))
				{
					RaisePropertyChangedEvent(nameof(CanBeCancelled));
					RaisePropertyChangedEvent(nameof(RunButtonText));
				}
			}
		}

		/// <summary>
		/// When LicData is null, the null-lifted comparison gives false, so the result depends only
		/// on whether any change was recorded.
		/// </summary>
		public bool CanBeCancelled => (LicData?.Data.isChangeLicense == false) || (LicensingChangeType == ChangeType.None);

		public string RunButtonText
		{
			get
			{
				// Outside change-license mode the button always reads Run. In that mode the label
				// follows the recorded change: Exit after a license change, Close after a checkout
				// change, otherwise Cancel.
				if (LicData?.Data.isChangeLicense == false)
					return Resources.Run_button;

				switch (LicensingChangeType)
				{
					case ChangeType.ActiveLicense:
						return Resources.Exit_button;
					case ChangeType.CheckoutState:
						return Resources.Close_button;
					case ChangeType.None:
						return Resources.Cancel_button;
					default:
						return Resources.Cancel_button;
				}
			}
		}

		public bool ShowUSB => LicData?.Data.enableUSB ?? false;

		public bool ShowSOLO => LicData?.Data.enableSOLO ?? false;

		public bool ShowCLM => LicData?.Data.enableCLM ?? false;

		/// <summary>
		/// This range check depends on the declared order of LicenseSource: every source declared
		/// between SOLO_EXPIRED and SOLO_FLOATINGSUBSCRIPTION counts. It also needs DaysRemaining
		/// to be non-empty.
		/// </summary>
		public bool HasPeriod => (DaysRemaining != "") && (SelectedSource >= LicenseSource.SOLO_EXPIRED) && (SelectedSource <= LicenseSource.SOLO_FLOATINGSUBSCRIPTION);

		/// <summary>
		/// A null CommonData, or an SD that fails any of the three flags, makes the pattern false
		/// whatever the selected source is.
		/// </summary>
		public bool IsFloating => (CommonData?.SD is { hasValidLicense: true, expired: false, accessible: true } &&
		                          ((SelectedSource == LicenseSource.SOLO_FLOATINGSUBSCRIPTION) ||
		                           (SelectedSource == LicenseSource.SOLO_FLOATINGPERPETUAL)));

		/// <summary>
		/// The native HasLicenseCheckout call is made only when HasProductLevels is true, and is
		/// made again on every evaluation of this property.
		/// </summary>
		public bool ShowCheckInOutButtons => App.HasProductLevels && HasLicenseCheckout() && IsFloating;

		public bool HasLicenses => (LicData?.Licenses.Count ?? 0) > 0;
		public bool HasNoLicenses => (LicData?.Licenses.Count ?? 0) == 0;

		/// <summary>
		/// These two are always opposites. When the license is not floating, IsCheckedOut is false
		/// and IsNotCheckedOut is true.
		/// </summary>
		public bool IsCheckedOut => IsFloating ? ((CommonData?.SD.isCheckedOut ?? false)) : false;
		public bool IsNotCheckedOut => IsFloating ? (!(CommonData?.SD.isCheckedOut ?? false)) : true;

		public bool IsActivatable => IsNotCheckedOut || (HasNoLicenses);

		public string SeatsAvailable
		{
			get
			{
				// If totalAvailable is non-zero, both counts are shown; for example, numAvailable
				// 3 and totalAvailable 5 gives "remaining: 3 of 5". A null CommonData also takes
				// this branch, with both numbers empty.
				if (!(CommonData?.SD.totalAvailable == 0))
					return $"{Resources.License_Seats_Remaining}: {CommonData?.SD.numAvailable} {Resources.Of_Text} {CommonData?.SD.totalAvailable}";
				else
					return $"{Resources.License_Seats_Remaining}: {CommonData?.SD.numAvailable}";
			}
		}

		public string CheckoutTimeRemaining
		{
			get
			{
				// Example: 700 minutes gives 40 minutes, 11 hours, and days = Round(0.49) = 0, so
				// hours and minutes are shown. 1500 minutes gives days = Round(1.04) = 1, so only
				// days are shown. Math.Round rounds halves to even, so 720 minutes (0.5 day) still
				// shows 12 hours, while 2160 minutes (1.5) shows 2 days.
				int minutes = (CommonData?.SD.checkoutMinsRemaining ?? 0) % 60;
				int hours = (int)(Math.Floor((double)(CommonData?.SD.checkoutMinsRemaining ?? 0) / 60.0));
				int days = (int)(Math.Round((double)(CommonData?.SD.checkoutMinsRemaining ?? 0) / 60.0 / 24.0));
				if (days <= 0)
					return $"{Resources.Checkout_Time_Remaining}: {hours} {Resources.Hours_Text} {minutes} {Resources.Minutes_Text}";

				return $"{Resources.Checkout_Time_Remaining}: {days} {Resources.Days_Text}";
			}
		}

		public bool SoloProblem
		{
			get
			{
				// A problem counts only when SoloProblemText found one and LicData's SD is
				// inaccessible or has no free seats.
				if (SoloProblemText == "")
					return false;

				if (LicData != null)
					if (!LicData.SD.accessible || (LicData.SD.numAvailable == 0))
						return true;

				return false;
			}
		}

		public string SoloProblemText
		{
			get
			{
				// Messages appear only for a valid SOLO license. An inaccessible server is
				// reported before a lack of seats, and a lack of seats matters only when no seat
				// is checked out.
				if (CommonData is { SD.hasValidLicense: true })
				{
					if (!CommonData.SD.accessible)
						return Resources.Internet_Connection_Failed;

					if ((IsNotCheckedOut) && (CommonData.SD.numAvailable == 0))
						return Resources.No_Seats_Available;
				}

				return "";
			}
		}
		public string DaysRemaining
		{
			get
			{
				// Expired comes first. Demo and subscription sources show plain days left. Any
				// other source shows maintenance days unless a floating seat is checked out, in
				// which case the text is empty.
				if (SelectedSource == LicenseSource.SOLO_EXPIRED)
					return Resources.License_has_expired;

				if ((SelectedSource == LicenseSource.SOLO_DEMO) ||
				    (SelectedSource == LicenseSource.SOLO_SUBSCRIPTION) ||
				    (SelectedSource == LicenseSource.SOLO_FLOATINGSUBSCRIPTION))
				{
					return $"{Resources.Days_Remaining}: {CommonData?.DaysRemaining}";
				}

				if (IsNotCheckedOut)
					return $"{Resources.Maintenance_Days_Remaining}: {CommonData?.DaysRemaining}";

				return "";
			}
		}

		public bool SoftwareIsRunnable
		{
			get
			{
				// Change-license mode is always runnable. When LicData is null, runInExpiredMode
				// defaults to true, which makes the final fallback true.
				if (LicData?.Data.isChangeLicense ?? false)
					return true;

				bool runInExpiredMode = LicData?.Data.runInExpiredMode ?? true;
				bool sourceIsntBad = (SelectedSource != LicenseSource.SOLO_EXPIRED) && (SelectedSource != LicenseSource.SOLO_NONE);

				// On the USB and CLM pages, a selection from another source family is never
				// runnable. The SOLO page returns early: it is runnable if the server is reachable
				// and has a free seat or an active checkout, or if the expired-mode and source
				// fallback holds.
				if (CurrentPage == ActivePage.USB)
				{
					if ((SelectedSource != LicenseSource.USB_LOCAL) && (SelectedSource != LicenseSource.USB_NETWORK))
						return false;
				}
				else if (CurrentPage == ActivePage.CLM)
				{
					if ((SelectedSource != LicenseSource.CLM_FLOATING) && (SelectedSource != LicenseSource.CLM_NODELOCKED))
						return false;
				}
				else if (CurrentPage == ActivePage.SOLO)
				{
					return (((LicData is { SD.accessible: true })
					         && ((LicData.SD.numAvailable > 0) || ((LicData.SD.isCheckedOut)
					                                               && (LicData.SD.checkoutMinsRemaining > 0)))) ||
					        (runInExpiredMode || sourceIsntBad));
				}

				// On other pages, an enabled selected license is enough. Otherwise the result
				// falls back to the source and expired-mode check.
				if (LicData?.Licenses?.FirstOrDefault(li => li.Selected) is { Enabled: true})
					return true;

				return (sourceIsntBad || runInExpiredMode);
			}
		}

		public string SOLOLicenseDetails
		{
			get
			{
				if (LicData == null)
					return Resources.Not_Licensed;

				// The details text comes from the SOLO entry that GetSOLOLicense returns through
				// its out parameter.
				LicData.GetSOLOLicense(out LicenseDetails licDetails);

				return licDetails.details;
			}
		}

		public string SOLOLicenseCustomer
		{
			get
			{
				// Without a valid license, the Not_Licensed text is added on a new line. When
				// m_soloData is null, the result is that line alone, after an empty customer name.
				var rval = m_soloData?.licenseCustomer ?? string.Empty;
				if (m_soloData?.hasValidLicense != true)
					rval += ("\n" + Resources.Not_Licensed);

				return rval;
			}
		}
		public bool HasDeactivatableLicense => m_soloData?.hasDeactivatableLicense ?? false;

		public bool HasSOLOLicenseId => (SOLOLicenseId.Length > 0);

		public string SOLOLicenseId
		{
			get => m_propSOLOLicenseId;
			set
			{
				if (SetProperty(ref m_propSOLOLicenseId, value))
					RaisePropertyChangedEvent(nameof(HasSOLOLicenseId));
			}
		}

		public bool HasSOLOPassword
		{
			get => m_propHasSOLOPassword;
			set => SetProperty(ref m_propHasSOLOPassword, value);
		}

		public bool IsReloading
		{
			get => m_propIsReloading;
			set
			{
				// UpdateLicenseFields also raises IsReloading, so bindings refresh both when a
				// reload starts and when it ends.
				if (SetProperty(ref m_propIsReloading, value))
					UpdateLicenseFields();
			}
		}

		public bool IsActivating
		{
			get => m_propIsActivating;
			set
			{
				// Each change of the flag re-raises all SOLO bindings, so activation-related
				// controls can react to it.
				if (SetProperty(ref m_propIsActivating, value))
					UpdateSOLOFields();
			}
		}

		public bool IsDeactivating
		{
			get => m_propIsDeactivating;
			set
			{
				if (SetProperty(ref m_propIsDeactivating, value))
					UpdateSOLOFields();
			}
		}


		public bool USBIsLocal => LicData?.IsUSBLocal ?? false;
		public bool USBIsNetwork => LicData?.IsUSBNetwork ?? false;

		/// <summary>
		/// Server scanning is offered only when the USB key is not local.
		/// </summary>
		public bool EnableScanServers => !USBIsLocal;

		private bool ValidateClmIsLocalHost()
			=> ((LicData == null) || (string.Compare(LicData?.Data.clmHost ?? string.Empty, "localhost", StringComparison.OrdinalIgnoreCase) == 0) ||
			    (string.Compare(LicData?.Data.clmHost ?? string.Empty, "127.0.0.1", StringComparison.OrdinalIgnoreCase) == 0) ||
			    (string.IsNullOrWhiteSpace(LicData?.Data.clmHost)));

		public bool CLMIsLocal
		{
			get => m_propCLMIsLocal;
			set
			{
				// Outside initialization, switching to local sets the host to "localhost" while
				// m_changingCLMLocalState is raised, then rescans and reacquires licenses.
				// UpdateLicenseFields runs whether the flag was set or cleared.
				if (SetProperty(ref m_propCLMIsLocal, value))
				{
					if (!m_initializingCLMIsLocal)
					{
						if (value)
						{
							m_changingCLMLocalState = true;
							CLMHost = "localhost";
							ScanAndRefreshLicenses(true);
							m_changingCLMLocalState = false;
						}

						UpdateLicenseFields();
					}
				}
			}
		}

		public bool CLMIsNetwork
		{
			get => m_propCLMIsNetwork;
			set
			{
				if (SetProperty(ref m_propCLMIsNetwork, value))
				{
					if (!m_initializingCLMIsLocal)
					{
						if (value)
						{
							m_changingCLMLocalState = true;
							// Restores the last network host the user entered, then rescans.
							// ScanAndRefreshLicenses clears reacquire when the host is a non-local
							// network host.
							CLMHost = m_tempCLMHost;
							ScanAndRefreshLicenses(true);
							m_changingCLMLocalState = false;
						}

						UpdateLicenseFields();
					}
				}
			}
		}

		public string? CLMHost
		{
			// Falls back to "localhost" when there is no data or the stored host is null.
			get => LicData?.Data.clmHost ?? "localhost";
			set
			{
				// Does nothing without data or when the host is unchanged. A direct edit saves the
				// host as the remembered network host and, if product levels are available, starts
				// a scan.
				if ((LicData != null) && (value != LicData.Data.clmHost))
				{
					LicData.SetCLMHost(value);
					if (!m_changingCLMLocalState)
						m_tempCLMHost = value;

					if (m_initializingCLMIsLocal == false && !m_changingCLMLocalState && App.HasProductLevels)
						ScanAndRefreshLicenses();

					UpdateLicenseFields();
				}
			}
		}

		public string Servers
		{
			get => LicData?.Data.servers ?? "";
			// The setter is silently ignored until LicData is set.
			set => LicData?.SetServers(value);
		}
		#endregion

		#region SetConfiguration block

		/// <summary>
		/// Must be called before the dialog is used. LicData and CommonData point to the same
		/// object here.
		/// </summary>
		public void InitLicenseDlgVM(LicenseData data, PasswordBox passwordCtrl)
		{
			LicData = data;
			CommonData = data;
			m_soloData = data.SD;
			m_passwordCtrl = passwordCtrl;

			//default to local host
			var validateIsLocalHost = ValidateClmIsLocalHost();
			// The guard is raised before CLMIsLocal and CLMIsNetwork are assigned, so their
			// setters neither change the host nor scan. m_tempCLMHost then takes the current host,
			// even when that host is local.
			m_initializingCLMIsLocal = true;
			CLMIsLocal = validateIsLocalHost;
			CLMIsNetwork = !validateIsLocalHost;
			m_tempCLMHost = LicData.Data.clmHost;
			m_initializingCLMIsLocal = false;
		}

		/// <summary>
		/// Raises notifications for every computed property, because their getters read LicData
		/// directly and have no setter that could announce a change. It ends by refreshing the
		/// SOLO-specific set.
		/// </summary>
		private void UpdateLicenseFields()
		{
			RaisePropertyChangedEvent(nameof(Licenses));
			RaisePropertyChangedEvent(nameof(LicensesUSB));
			RaisePropertyChangedEvent(nameof(USBIsLocal));
			RaisePropertyChangedEvent(nameof(USBIsNetwork));
			RaisePropertyChangedEvent(nameof(EnableScanServers));
			RaisePropertyChangedEvent(nameof(CLMIsLocal));
			RaisePropertyChangedEvent(nameof(CLMIsNetwork));
			RaisePropertyChangedEvent(nameof(CLMHost));
			RaisePropertyChangedEvent(nameof(SelectedEdition));
			RaisePropertyChangedEvent(nameof(SelectedSourceName));
			RaisePropertyChangedEvent(nameof(SelectedSource));
			RaisePropertyChangedEvent(nameof(EditionVisible));
			RaisePropertyChangedEvent(nameof(SourceNameVisible));
			RaisePropertyChangedEvent(nameof(SoftwareIsRunnable));
			RaisePropertyChangedEvent(nameof(LicensingHasChanged));
			RaisePropertyChangedEvent(nameof(RunButtonText));
			RaisePropertyChangedEvent(nameof(CanBeCancelled));
			RaisePropertyChangedEvent(nameof(IsReloading));
			UpdateSOLOFields();
		}

		private void UpdateSOLOFields()
		{
			RaisePropertyChangedEvent(nameof(HasSOLOLicenseId));
			RaisePropertyChangedEvent(nameof(HasDeactivatableLicense));
			RaisePropertyChangedEvent(nameof(SOLOLicenseCustomer));
			RaisePropertyChangedEvent(nameof(SOLOLicenseId));
			RaisePropertyChangedEvent(nameof(SOLOLicenseDetails));
			RaisePropertyChangedEvent(nameof(HasSOLOPassword));
			RaisePropertyChangedEvent(nameof(HasPeriod));
			RaisePropertyChangedEvent(nameof(DaysRemaining));
			RaisePropertyChangedEvent(nameof(IsFloating));
			RaisePropertyChangedEvent(nameof(ShowCheckInOutButtons));
			RaisePropertyChangedEvent(nameof(IsCheckedOut));
			RaisePropertyChangedEvent(nameof(IsNotCheckedOut));
			RaisePropertyChangedEvent(nameof(HasLicenses));
			RaisePropertyChangedEvent(nameof(HasNoLicenses));
			RaisePropertyChangedEvent(nameof(IsActivatable));
			RaisePropertyChangedEvent(nameof(CheckoutTimeRemaining));
			RaisePropertyChangedEvent(nameof(SeatsAvailable));
			RaisePropertyChangedEvent(nameof(SoloProblem));
			RaisePropertyChangedEvent(nameof(SoloProblemText));
			RaisePropertyChangedEvent(nameof(IsActivating));
			RaisePropertyChangedEvent(nameof(IsDeactivating));
		}

		/// <summary>
		/// A change is recorded only when a different index is picked. The selection update and the
		/// binding refresh run even when the same license is clicked again.
		/// </summary>
		public void SelectLicense(LicenseInfo li)
		{
			if (LicData == null)
				return;

			if(LicData.SelectedProdIdx != li.LicenseIdx)
			{
				LicensingHasChanged = true;
				LicensingChangeType = ChangeType.ActiveLicense;
			}

			LicData.UpdateSelectedLicense(li.LicenseIdx);
			UpdateLicenseFields();
		}

		public ActivePage CurrentPage
		{
			get => m_propCurrentPage;
			set
			{
				if (SetProperty(ref m_propCurrentPage, value))
					UpdateLicenseFields();
			}
		}

		/// <summary>
		/// The bool argument asks CommonData for the SOLO selection only while the SOLO page is
		/// showing. Without data, the expired-license text is used.
		/// </summary>
		public string SelectedEdition => CommonData?.SelectedEditionName(CurrentPage == ActivePage.SOLO) ?? Resources.LicenseSource_SOLO_Expired;

		public string SelectedSourceName =>
			CommonData?.SelectedSourceName(CurrentPage == ActivePage.SOLO) ?? Resources.LicenseSource_SOLO_Expired;

		public LicenseSource SelectedSource =>
			CommonData?.SelectedSource(CurrentPage == ActivePage.SOLO) ?? LicenseSource.SOLO_EXPIRED;

		public bool EditionVisible => !string.IsNullOrWhiteSpace(SelectedEdition);
		public bool SourceNameVisible => !string.IsNullOrWhiteSpace(SelectedSourceName);

		/// <summary>
		/// On the CLM page in local mode, the host is forced back to "localhost" before the
		/// selection is resolved again. The LicData call bypasses the CLMHost setter, so no scan
		/// starts.
		/// </summary>
		public void ValidateSelectedLicense()
		{
			if (LicData != null)
			{
				if ((CurrentPage == ActivePage.CLM) && CLMIsLocal)
					LicData.SetCLMHost("localhost");

				LicData.GetSelectedLicense((CurrentPage == ActivePage.SOLO), out int idx);

				LicData.UpdateSelectedLicense(idx);
			}
		}

		/// <summary>
		/// Maps the selected license's source to an exit code. Both USB sources give eLOR_USB and
		/// both CLM sources give eLOR_CLM. A source not listed throws, and a missing LicData
		/// returns eLOR_CANCEL.
		/// </summary>
		public LicExitCode InternalValidateResults()
		{
			if (LicData != null)
			{
				LicData.GetSelectedLicense((CurrentPage == ActivePage.SOLO), out int idx);

				switch (LicData.Licenses[idx].Source)
				{
					case LicenseSource.SOLO_NONE:
						return LicExitCode.eLOR_EXIT;

					case LicenseSource.SOLO_EXPIRED:
						return LicExitCode.eLOR_EXPIRED;

					case LicenseSource.SOLO_DEMO:
						return LicExitCode.eLOR_DEMO;

					case LicenseSource.SOLO_PERPETUAL:
						return LicExitCode.eLOR_PERPETUAL;

					case LicenseSource.SOLO_SUBSCRIPTION:
						return LicExitCode.eLOR_SUBSCRIPTION;

					case LicenseSource.SOLO_STANDALONE:
						return LicExitCode.eLOR_STANDALONE;

					case LicenseSource.SOLO_FLOATINGPERPETUAL:
						return LicExitCode.eLOR_FLOATINGPERPETUAL;

					case LicenseSource.SOLO_FLOATINGSUBSCRIPTION:
						return LicExitCode.eLOR_FLOATINGSUBSCRIPTION;

					case LicenseSource.USB_LOCAL:
						return LicExitCode.eLOR_USB;

					case LicenseSource.USB_NETWORK:
						return LicExitCode.eLOR_USB;

					case LicenseSource.CLM_FLOATING:
						return LicExitCode.eLOR_CLM;

					case LicenseSource.CLM_NODELOCKED:
						return LicExitCode.eLOR_CLM;
				}

				throw new ArgumentOutOfRangeException();
			}
			return LicExitCode.eLOR_CANCEL;
		}
		#endregion

		#region RefreshLicenseLists ...
		/// <summary>
		/// Does nothing without product levels. IsReloading is raised at once; the native
		/// ScanServers call runs on a worker task; RefreshLicenses is sent to the UI thread. The
		/// continuation runs however the task ends, then queues the optional action and the
		/// clearing of IsReloading on the UI thread.
		/// </summary>
		public void ScanAndRefreshLicenses(bool reacquire = false, Action? action = null)
		{
			if (App.HasProductLevels == false)
				return;

			// A real network host never reacquires, even when the caller asked for it.
			if (CLMHost.Trim().Length > 0 && CLMIsNetwork && CLMHost != "localhost")
				reacquire = false;

			IsReloading = true;
			Task.Run(() =>
			{
				if (LicData != null)
				{
					ScanServers(LicData.Data.licenseHandle);
				}

				App.UiDispatcher.ExecuteOnUIThread(
					() => RefreshLicenses(reacquire),
					DispatcherPriority.Normal);
			}).ContinueWith((task) =>
			{
				if (action != null)
					App.UiDispatcher.ExecuteOnUIThread(action, DispatcherPriority.Normal);

				App.UiDispatcher.ExecuteOnUIThread(
					() => IsReloading = false,
					DispatcherPriority.Normal);
			});
		}

		/// <summary>
		/// The selected license is captured by index before the refresh, because RefreshLicenseData
		/// can replace the list. It is then found again by uniqueId. The bounds check leaves the
		/// capture null for a negative or stale index.
		/// </summary>
		public void RefreshLicenses(bool reacquire)
		{
			if (LicData != null)
			{
				IsReloading = true;

				//save off the license that we have selected right now ...
				LicenseDetails? currentlySelectedLicense = null;
				if ((LicData.Data.selectedLicenseIdx >= 0) &&
				    (LicData.Data.selectedLicenseIdx < LicData.Data.licenses.Count()))
				{
					currentlySelectedLicense = LicData.Data.licenses[LicData.Data.selectedLicenseIdx];
				}

				LicData.RefreshLicenseData(reacquire);

				int newIndex = GetSelectedIndex(currentlySelectedLicense);
				LicData.UpdateSelectedLicense(newIndex);
			}

			UpdateLicenseFields();
			IsReloading = false;
		}

		/// <summary>
		/// Returns the first index whose uniqueId matches and which is unexpired, accessible, and
		/// has free seats (or any seats in change-license mode). Otherwise it returns 0. For
		/// example, if the previous selection has expired, the first license is selected.
		/// </summary>
		private int GetSelectedIndex(LicenseDetails? currentlySelectedLicense)
		{
			if (LicData != null && currentlySelectedLicense != null)
			{
				for (int i = 0; i < LicData.Data.licenses.Count(); ++i)
				{
					var lic = LicData.Data.licenses[i];
					bool uniqueIdMatches = (lic.uniqueId == currentlySelectedLicense?.uniqueId);
					bool validLicense = !lic.expired && lic.accessible;
					bool hasOpenSlots = (lic.numAvailable > 0) || ((LicData?.Data.isChangeLicense) ?? false);

					if (uniqueIdMatches && validLicense && hasOpenSlots)
						return i;
				}
			}

			return 0;
		}
		#endregion

		#region Activation/Deactivation

		/// <summary>
		/// Returns false without product levels, or when the user answers anything but Yes. Data is
		/// refreshed only on success; on failure an error is shown and the cached SOLO data stays
		/// as it was.
		/// </summary>
		private bool DoDeactivate(string message)
		{
			if (!App.HasProductLevels)
				return false;

			if (Utils.ShowWarningMsg(message) != MessageBoxResult.Yes)
				return false;

			bool ok = DeactivateCB(m_soloData?.licenseHandle ?? IntPtr.Zero);
			if (ok)
			{
				LicensingHasChanged = true;
				LicensingChangeType = ChangeType.ActiveLicense;
				CommonData?.RefreshLicenseData(false);
				m_soloData = CommonData?.SD;
				UpdateLicenseFields();
			}
			else
			{
				Utils.ShowErrorMsg(Resources.Deactivation_Error);
			}

			return ok;
		}

		/// <summary>
		/// SOLOLicenseId must parse as an integer after trimming, because int.Parse throws
		/// otherwise. The data is refreshed and SOLO selected even when activation fails, and the
		/// error appears only after the fields have been updated.
		/// </summary>
		private void DoActivate()
		{
			if (!App.HasProductLevels)
				return;

			var licenseId = int.Parse(SOLOLicenseId.Trim());
			bool ok = ActivateCB(m_soloData?.licenseHandle ?? IntPtr.Zero, licenseId, m_passwordCtrl?.Password.Trim() ?? string.Empty);
			if (ok)
			{
				LicensingHasChanged = true;
				LicensingChangeType = ChangeType.ActiveLicense;
			}

			CommonData?.RefreshLicenseData(false);
			m_soloData = CommonData?.SD;

			LicData?.SelectSOLO();

			UpdateLicenseFields();

			if (!ok)
				Utils.ShowErrorMsg(Resources.Activation_Error);
		}

		private ICommand? m_cmdActivateSOLO = null;

		/// <summary>
		/// The command is created on first access and reused after that.
		/// </summary>
		public ICommand ActivateSOLOCmd => m_cmdActivateSOLO ?? (m_cmdActivateSOLO = new RelayCommand(() =>
		{
			try
			{
				IsActivating = true;
				
				// If a deactivatable license exists, it must be deactivated first; a refusal or a
				// failure stops activation. Activation then runs about 250 ms later on the UI
				// thread. The finally block clears IsActivating before that delayed activation
				// runs.
				if (m_soloData?.hasDeactivatableLicense ?? false)
				{
					if (!DoDeactivate(Resources.Deactivate_Before_Activate_Warning))
						return;

					Task.Delay(TimeSpan.FromMilliseconds(250))
						.ContinueWith(t => ThreadTools.ExecuteOnUIThread(DoActivate, DispatcherPriority.Normal));
				}
				else
				{
					DoActivate();
				}
			}
			finally
			{
				IsActivating = false;
			}
		}));



		private ICommand? m_cmdDeactivateSOLO = null;
		/// <summary>
		/// Shows the deactivation warning and runs DoDeactivate, with IsDeactivating set for the
		/// duration of the call.
		/// </summary>
		public ICommand DeactivateSOLOCmd => m_cmdDeactivateSOLO ?? (m_cmdDeactivateSOLO = new RelayCommand(() =>
		{
			try
			{
				IsDeactivating = true;
				DoDeactivate(Resources.Deactivate_Warning);
			}
			finally
			{
				IsDeactivating = false;
			}
		}));

		private ICommand? m_cmdCheckoutSOLOFloating = null;
		/// <summary>
		/// A declined confirmation shows the cancel message and changes nothing. A successful
		/// checkout records CheckoutState, which is ignored if ActiveLicense was already recorded,
		/// and does not set LicensingHasChanged.
		/// </summary>
		public ICommand CheckoutSOLOFloatingCmd => m_cmdCheckoutSOLOFloating ?? (m_cmdCheckoutSOLOFloating = new RelayCommand(() =>
		{
			if (!App.HasProductLevels)
				return;

			if (!CheckoutConfirmationWindow.ShowDlg(LicData.Data.productId))
			{
				Utils.ShowErrorMsg(Resources.Checkout_Cancel);
				return;
			}

			if (CheckoutSOLOCB(m_soloData?.licenseHandle ?? IntPtr.Zero))
			{
				LicensingChangeType = ChangeType.CheckoutState;
				CommonData?.RefreshLicenseData(false);
				m_soloData = CommonData?.SD;
				UpdateLicenseFields();
			}
			else
			{
				Utils.ShowErrorMsg(Resources.Checkout_Error);
			}
		}));


		private ICommand? m_cmdCheckinSOLOFloating = null;
		public ICommand CheckinSOLOFloatingCmd => m_cmdCheckinSOLOFloating ?? (m_cmdCheckinSOLOFloating = new RelayCommand(() =>
		{
			if (!App.HasProductLevels)
				return;

			// The data is refreshed whatever the result, but m_soloData is replaced only after a
			// successful checkin, and the bindings are refreshed in both cases.
			bool ok = CheckinSOLOCB(m_soloData?.licenseHandle ?? IntPtr.Zero);
			CommonData?.RefreshLicenseData(false);
			if (ok)
			{
				LicensingChangeType = ChangeType.CheckoutState;
				m_soloData = CommonData?.SD;
			}
			else
			{
				Utils.ShowErrorMsg(Resources.Checkin_Error);
			}

			UpdateLicenseFields();
		}));
		#endregion

		#region DLL Import

		/// <summary>
		/// Native entry points using stdcall. The handles passed come from m_soloData or
		/// LicData.Data.licenseHandle, and IntPtr.Zero is passed when there is no SOLO data.
		/// </summary>
		[DllImport("ProductLevels.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern bool HasLicenseCheckout();

		[DllImport("ProductLevels.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern bool ScanServers(IntPtr licenseClassHandle);

		[DllImport("ProductLevels.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern bool ActivateCB(IntPtr licenseHandle, int licenseId, [In][MarshalAs(UnmanagedType.LPTStr)] string password);

		[DllImport("ProductLevels.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern bool DeactivateCB(IntPtr licenseHandle);

		[DllImport("ProductLevels.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern bool CheckoutSOLOCB(IntPtr licenseHandle);

		[DllImport("ProductLevels.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern bool CheckinSOLOCB(IntPtr licenseHandle);

		#endregion
		/// <summary>
		/// Read-only pass-throughs to the localized Resources strings, exposed as instance
		/// properties of the view model. Each read returns the current Resources value.
		/// </summary>
		public string Resource_Activate_Btn_Text { get { return Resources.Activate_Btn_Text; } }
		public string Resource_Activation_Error { get { return Resources.Activation_Error;} }
		public string Resource_Available_Count_Column_Heading { get { return Resources.Available_Count_Column_Heading;} }
		public string Resource_Available_Licenses_Link { get { return Resources.Available_Licenses_Link;} }
		public string Resource_Cancel_button { get { return Resources.Cancel_button;} }
		public string Resource_Checkin_Btn_Text { get { return Resources.Checkin_Btn_Text;} }
		public string Resource_Checkin_Error { get { return Resources.Checkin_Error;} }
		public string Resource_Checkout_Btn_Text { get { return Resources.Checkout_Btn_Text;} }
		public string Resource_Checkout_Error { get { return Resources.Checkout_Error;} }
		public string Resource_Checkout_Time_Remaining { get { return Resources.Checkout_Time_Remaining;} }
		public string Resource_CLM_Floating { get { return Resources.CLM_Floating;} }
		public string Resource_CLM_License_Description { get { return Resources.CLM_License_Description;} }
		public string Resource_CLM_Manager_Not_Found { get { return Resources.CLM_Manager_Not_Found;} }
		public string Resource_CLM_Node_Locked { get { return Resources.CLM_Node_Locked;} }
		public string Resource_CLMPage_LaunchCLMManager { get { return Resources.CLMPage_LaunchCLMManager;} }
		public string Resource_CLMPage_Local_Server { get { return Resources.CLMPage_Local_Server;} }
		public string Resource_CLMPage_Network_Server { get { return Resources.CLMPage_Network_Server;} }
		public string Resource_CLMPage_Reload_Entitlements { get { return Resources.CLMPage_Reload_Entitlements;} }
		public string Resource_Close_button { get { return Resources.Close_button;} }
		public string Resource_Days_Remaining { get { return Resources.Days_Remaining;} }
		public string Resource_Days_Text { get { return Resources.Days_Text;} }
		public string Resource_Deactivate_Before_Activate_Warning { get { return Resources.Deactivate_Before_Activate_Warning;} }
		public string Resource_Deactivate_Btn_Text { get { return Resources.Deactivate_Btn_Text;} }
		public string Resource_Deactivate_Warning { get { return Resources.Deactivate_Warning;} }
		public string Resource_Deactivation_Error { get { return Resources.Deactivation_Error;} }
		public string Resource_Error_Title { get { return Resources.Error_Title;} }
		public string Resource_Exit_button { get { return Resources.Exit_button;} }
		public string Resource_Expiration_Column_Heading { get { return Resources.Expiration_Column_Heading;} }
		public string Resource_Help_File_Not_Found { get { return Resources.Help_File_Not_Found;} }
		public string Resource_Home_link { get { return Resources.Home_link; } }
		public string Resource_Home_Page_Heading { get { return Resources.Home_Page_Heading;} }
		public string Resource_Hours_Text { get { return Resources.Hours_Text;} }
		public string Resource_Internet_Connection_Failed { get { return Resources.Internet_Connection_Failed;} }
		public string Resource_License_has_expired { get { return Resources.License_has_expired; } }
		public string Resource_License_Id_Label { get { return Resources.License_Id_Label;} }
		public string Resource_License_Manager_Not_Found { get { return Resources.License_Manager_Not_Found; } }
		public string Resource_License_Seats_Remaining { get { return Resources.License_Seats_Remaining; } }
		public string Resource_LicenseSource_CLM_Floating { get { return Resources.LicenseSource_CLM_Floating;} }
		public string Resource_LicenseSource_CLM_Node_Locked { get { return Resources.LicenseSource_CLM_Node_Locked;} }
		public string Resource_LicenseSource_SOLO_Demo { get { return Resources.LicenseSource_SOLO_Demo;} }
		public string Resource_LicenseSource_SOLO_Expired { get { return Resources.LicenseSource_SOLO_Expired;} }
		public string Resource_LicenseSource_SOLO_Floating_Perpetual { get { return Resources.LicenseSource_SOLO_Floating_Perpetual;} }
		public string Resource_LicenseSource_SOLO_Floating_Subscription { get { return Resources.LicenseSource_SOLO_Floating_Subscription;} }
		public string Resource_LicenseSource_SOLO_Perpetual { get { return Resources.LicenseSource_SOLO_Perpetual;} }
		public string Resource_LicenseSource_SOLO_Standalone { get { return Resources.LicenseSource_SOLO_Standalone;} }
		public string Resource_LicenseSource_SOLO_Subscription { get { return Resources.LicenseSource_SOLO_Subscription;} }
		public string Resource_LicenseSource_USB_Local { get { return Resources.LicenseSource_USB_Local;} }
		public string Resource_LicenseSource_USB_Networked { get { return Resources.LicenseSource_USB_Networked;} }
		public string Resource_Maintenance_Days_Remaining { get { return Resources.Maintenance_Days_Remaining;} }
		public string Resource_Minutes_Text { get { return Resources.Minutes_Text;} }
		public string Resource_No_Seats_Available { get { return Resources.No_Seats_Available;} }
		public string Resource_Not_Licensed { get { return Resources.Not_Licensed;} }
		public string Resource_Of_Text { get { return Resources.Of_Text;} }
		public string Resource_Password_Label { get { return Resources.Password_Label;} }
		public string Resource_Product_Edition_Column_Heading { get { return Resources.Product_Edition_Column_Heading;} }
		public string Resource_Product_Version_Column_Heading { get { return Resources.Product_Version_Column_Heading;} }
		public string Resource_Request_Free_Trial { get { return Resources.Request_Free_Trial; } }
		public string Resource_Run_button { get { return Resources.Run_button;} }
		public string Resource_Run_Column_Heading { get { return Resources.Run_Column_Heading; } }
		public string Resource_SOLO_License_Description { get { return Resources.SOLO_License_Description;} }
		public string Resource_Source_Column_Heading { get { return Resources.Source_Column_Heading;} }
		public string Resource_USB_Deprecated_Msg_LinkText { get { return Resources.USB_Deprecated_Msg_LinkText;} }
		public string Resource_USB_Deprecated_Msg1 { get { return Resources.USB_Deprecated_Msg1; } }
		public string Resource_USB_Description { get { return Resources.USB_Description; } }
		public string Resource_USBPage_License_Manager { get { return Resources.USBPage_License_Manager; } }
		public string Resource_USBPage_Local_Key { get { return Resources.USBPage_Local_Key; } }
		public string Resource_USBPage_Network_Key { get { return Resources.USBPage_Network_Key; } }
		public string Resource_USBPage_Scan_Server { get { return Resources.USBPage_Scan_Server; } }
		public string Resource_USBPage_Server_Name { get { return Resources.USBPage_Server_Name; } }
		public string Resource_Warning_Title { get { return Resources.Warning_Title; } }
	}
	#endregion
}
