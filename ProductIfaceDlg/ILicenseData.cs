namespace ProductIfaceDlg
{
    /// <summary>
	/// Interface to encapsulates fields used to gather license information
	/// </summary>                                           
	public interface ILicenseData 
	{
		int DaysRemaining {get;}
		bool IsExpired {get;}

		SOLOData SD {get; set; }

		string SelectedEditionName(bool onSOLOPage);
		string SelectedSourceName(bool onSOLOPage);
		LicenseSource SelectedSource(bool onSOLOPage);
		void RefreshLicenseData(bool reacquire);
	}

	/// <summary>
	/// Values returned as the license dialog result; negative codes mean the choice was cancelled,
	/// zero and up identify the selected license source.
	/// </summary>
	public enum LicExitCode
	{
		eLOR_CANCEL = -2, // license choice cancelled 
		eLOR_EXIT   = -1, // license choice cancelled and we want to exit
		eLOR_DEMO   = 0,  // demo selected
		/// <summary>
		/// Named USB but commented as network selection; callers depend on the number, so do not
		/// renumber.
		/// </summary>
		eLOR_USB    = 1,  // network selected
		eLOR_EXPIRED = 2,  // expired selected
		eLOR_STANDALONE = 3,  // standalone selected
		eLOR_SUBSCRIPTION = 4,  // SOLO subscription
		eLOR_PERPETUAL = 5,  // SOLO perpetual
		eLOR_30DAYRESET = 6, // 30-day trial reset selected
		eLOR_CLM = 7, // CLM hosted license
		eLOR_FLOATINGSUBSCRIPTION = 8,  // SOLO floating subscription
		eLOR_FLOATINGPERPETUAL = 9 // SOLO floating perpetual
	}
}
