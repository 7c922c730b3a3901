/*
 * Window for the visibility meter. It shows the visibility, its rounded value and a state text,
 * and it adds a Properties command routed to the presenter. SetData checks the storm threshold and
 * then updates the rows inside Display.
 */
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D6266
{
	[Descriptor("Измеритель видимости", "D6266")]
	public class D6266Form : DeviceForm, D6266Interface
	{
		/// <summary>
		/// Kept for the storm check in SetData and the Properties command.
		/// </summary>
		readonly D6266Presenter presenter;
		readonly AntiAliasingLabel mvr, rounded;
		readonly Label state;

		public D6266Form(string name, ILink link, XmlElement parameters)
		{
			mvr = AddValue("МДВ, м:", "mvr", new AntiAliasingLabel());
			rounded = AddValue("МДВ округлённая, м:", "rounded", new AntiAliasingLabel());
			state = AddValue("Состояние:", "state", new Label());
			Presenter = presenter = new D6266Presenter(name, this, link, parameters);
			AddCommand("Свойства", presenter.ShowPropertiesDialog);
		}

		public void SetData(int? mvr, int? rounded, string state)
		{
			// The storm check runs on the calling thread before Display. Any non-null result turns
			// on the highlight, and a missing reading never does.
			double? storm = mvr.HasValue ? presenter.CheckStorm(mvr.Value, false) : null;
			Display(() =>
			{
				this.mvr.SetValue(mvr);
				this.mvr.Storm = storm != null;
				this.rounded.SetValue(rounded);
				this.state.Text = state;
			});
		}
	}
}
