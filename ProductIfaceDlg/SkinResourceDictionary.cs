/*
 * Swaps a WPF resource dictionary's Source to the file registered for the currently selected
 * App.Skin, keeping one Uri per skin. Each per-skin setter stores its Uri and then re-evaluates
 * the source, so only the Uri matching App.Skin is ever loaded. The static UpdateSkin changes
 * App.Skin and reloads the first such dictionary found among InternalResources' merged
 * dictionaries.
 */
using System.Windows;
using System.Linq;
using System;
using System.Collections.Generic;

namespace ProductIfaceDlg
{
	public class SkinResourceDictionary : ResourceDictionary
	{
		private Uri m_propMSCADSource;
		
		private Uri m_propMap360Source;
		
		private Uri m_propInCADSource;
		
		private Uri m_propInCADBRXSource;
		
		private Uri m_propEmbeddedCADSource;
		
		private Uri m_propStarNetSource;
		
		private Uri m_propAlrinorCADSource;
		
		private Uri m_propAlrinorStarSource;
		
		/// <summary>
		/// Must be assigned before UpdateSkin is called; while it is null, UpdateSkin does nothing
		/// and App.Skin is left unchanged.
		/// </summary>
		public static ResourceDictionary InternalResources { get; set; }
		
		public Uri MSCADSource
		{
			// Setting a Uri for a skin that is not active only stores it; base.Source changes only
			// when App.Skin matches this property.
			set
			{
				this.m_propMSCADSource = value;
				this.UpdateSource();
			}
			get
			{
				return this.m_propMSCADSource;
			}
		}
		
		public Uri Map360Source
		{
			set
			{
				this.m_propMap360Source = value;
				this.UpdateSource();
			}
			get
			{
				return this.m_propMap360Source;
			}
		}
		
		public Uri InCADSource
		{
			set
			{
				this.m_propInCADSource = value;
				this.UpdateSource();
			}
			get
			{
				return this.m_propInCADSource;
			}
		}
		
		public Uri InCADBRXSource
		{
			set
			{
				this.m_propInCADBRXSource = value;
				this.UpdateSource();
			}
			get
			{
				return this.m_propInCADBRXSource;
			}
		}
		
		public Uri EmbeddedCADSource
		{
			set
			{
				this.m_propEmbeddedCADSource = value;
				this.UpdateSource();
			}
			get
			{
				return this.m_propEmbeddedCADSource;
			}
		}
		
		public Uri StarNetSource
		{
			set
			{
				this.m_propStarNetSource = value;
				this.UpdateSource();
			}
			get
			{
				return this.m_propStarNetSource;
			}
		}

		public Uri AlrinorCADSource
		{
			set
			{
				this.m_propAlrinorCADSource = value;
				this.UpdateSource();
			}
			get
			{
				return this.m_propAlrinorCADSource;
			}
		}

		public Uri AlrinorStarSource
		{
			set
			{
				this.m_propAlrinorStarSource = value;
				this.UpdateSource();
			}
			get
			{
				return this.m_propAlrinorStarSource;
			}
		}


		public static void UpdateSkin(Skin skin)
		{
			if (InternalResources == null)
				return;
			IEnumerable<SkinResourceDictionary> dictionaries = InternalResources.MergedDictionaries.OfType<SkinResourceDictionary>();
			SkinResourceDictionary skinResourceDictionary = dictionaries.FirstOrDefault();
			// App.Skin is changed only when a skin dictionary exists, so with no merged
			// SkinResourceDictionary the current skin stays as it was.
			if (skinResourceDictionary != null)
			{
				App.Skin = skin;
				skinResourceDictionary.UpdateSource();
			}
		}
		
		private void UpdateSource()
		{
			Uri uri;
			switch (App.Skin)
			{
				case Skin.MSCAD:
					uri = this.MSCADSource;
					break;
				case Skin.Map360:
					uri = this.Map360Source;
					break;
				case Skin.InCAD:
					uri = this.InCADSource;
					break;
				case Skin.EmbeddedCAD:
					uri = this.EmbeddedCADSource;
					break;
				case Skin.StarNet:
					uri = this.StarNetSource;
					break;
				case Skin.AlrinorCAD:
					uri = this.AlrinorCADSource;
					break;
				case Skin.AlrinorStar:
					uri = this.AlrinorStarSource;
					break;
				case Skin.InCAD_BRX:
					uri = this.InCADBRXSource;
					break;
				// An unlisted skin yields null, which leaves the previously loaded Source in place
				// rather than clearing it.
				default:
					uri = null;
					break;
			}
			// Comparing first avoids reassigning Source, which makes WPF reload the dictionary,
			// when the Uri is already loaded.
			if (uri != null && base.Source != uri)
			{
				base.Source = uri;
			}
		}
	}
}
