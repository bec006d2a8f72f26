using System.Linq;

namespace DrasaNia
{
	/// <summary>The HUD's panel of the money the player keeps in banks.</summary>
	public class BankDepositsPanelController : GameBehaviour
	{
		public UILabel label;

		public void UpdateData()
		{
			var banks = GameManager.BanksWithPlayerMoney;
			label.text = banks == null ? "" : string.Join("\n", banks.Select(b => b.ToString()));
		}
	}
}
