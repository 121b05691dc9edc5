using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// Base of the program's pages: the start rebuilds, updates and unloads a page through these.
	/// </summary>
	public class MeltazoPage : Page
	{
		public virtual void ResetPage(bool AUpdateNow) { }

		public virtual void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow) { }

		public virtual void UnloadPage() { }
	}
}
