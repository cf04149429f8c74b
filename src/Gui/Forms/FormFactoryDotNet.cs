/*
 * Creates each dialog the add-in asks for as a Windows Forms form wrapped in an adapter that
 * exposes it through the matching form interface, so callers depend only on IFormSettings or
 * IFormAskMe. Every call builds a new form.
 */
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.Gui.Forms
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class FormFactoryDotNet : IFormFactory
	{
		#region IFormFactory Members

		public IFormSettings CreateSettingsForm(ApplicationConfig applicationConfig)
		{
			return new FormSettingsDotNet(new FormSettings(applicationConfig));
		}

		public IFormAskMe CreateAskConfiguredForm(ApplicationConfig applicationConfig)
		{
			return new FormAskConfiguredDotNet(new FormAskConfigured(applicationConfig));
		}

		public IFormAskMe CreateAskWarnForm(string header, string text, string question, string yes, string no, IFormFactoryStatusEnum status)
		{
			return new FormWarnDotNet(new FormAskWarn(header, text, question, yes, no, status));
		}
		#endregion
	}
}
