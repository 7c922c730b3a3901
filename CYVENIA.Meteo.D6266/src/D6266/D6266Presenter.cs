/*
 * Reads each received packet into one SL03 instance, records it, and pushes the measurement and a
 * translated device state to the view. Errors are shown in the view instead of being thrown. The
 * storm criteria are static and are built once from two time-of-day criteria, starting at 08:00
 * and at 20:00, each with its own value list. Every presenter of this type shares those criteria.
 */
using System;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;


namespace CYVENIA.Meteo.D6266
{
	internal class D6266Presenter : DevicePresenter
	{
		private D6266Interface iView;
		private SL03 instrument;
		#region Properties
		private static H24StormsCriteria criteria;
		/// <summary>
		/// The getter and setter use the static field, so setting Criteria through one presenter
		/// changes it for all of them.
		/// </summary>
		protected override H24StormsCriteria Criteria
		{
			get { return criteria; }
			set { criteria = value; }
		}
		#endregion
		
		static D6266Presenter()
		{
			TimeOfDayCriteria twilightStorms = new TimeOfDayCriteria(new TimeSpan(8, 0, 0), "2500; 2000");
			TimeOfDayCriteria nightStorms = new TimeOfDayCriteria(new TimeSpan(20, 0, 0), "500; 1000; 1500; 2000");
			criteria = new H24StormsCriteria(twilightStorms, nightStorms);
		}
		
		public D6266Presenter(string name, D6266Interface iView, ILink iLink, XmlElement xmlElement)
			: base(name, iLink, new Descriptor(iView.GetType()))
		{
			this.iView = iView;
			this.instrument = new SL03();
			
			LoadFromElement(xmlElement);
		}
		
		protected override void PacketReceived(object sender, ReceiveEventArgs e)
		{
			try
			{
				instrument.Readin(e.Packet.Data);
				// The packet is parsed before it is recorded, so the recorder sees the values from
				// this packet.
				recorder.Record(instrument);
				
				string state = Translation(instrument.DeviceState.Value);
				
				iView.SetData((int)instrument.Measuring.MVR,instrument.Measuring.RoundingIAW824,state);
			}
			catch (ReceiveTimeoutException ex)
			{
				// On a timeout the values are cleared to dashes and the message takes the place of
				// the state text. Other errors only set Status and leave the previous values on
				// screen.
				iView.SetData(null,null,ex.Message);
			}
			catch (Exception ex)
			{
				iView.Status = ex.Message;
			}
		}
		
		internal static string Translation(SL03.State? State)
		{
			
			// A missing state yields an empty string rather than dashes.
			if (!State.HasValue) return "";
			if (State == SL03.State.Correct)
				return "Исправен";
			else
				return State.ToString().Replace(SL03.State.ChangeDiode.ToString(), "Светодиод нуждается в замене")
					.Replace(SL03.State.WarningDirtyMirror.ToString(), "Стекло загрязнено")
					.Replace(SL03.State.ClearMirror.ToString(), "Необходимо очистить стекло");
		}
		
		public void ShowPropertiesDialog()
		{
			// The dialog is modal, uses the same link and instrument instance, and copies this
			// presenter's Text as its title.
			new D6266Properties(iLink, instrument) { Text = Text }.ShowDialog();
		}
	}
}
