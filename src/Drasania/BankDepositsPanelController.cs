using System.Linq;

namespace DrasaNia
{
	/// <summary>The HUD's panel of the money the player keeps in banks, a line a bank.</summary>
	public class BankDepositsPanelController : GameBehaviour
	{
		public UILabel label;

		public void UpdateData()
		{
			var banks = GameManager.BanksWithPlayerMoney;
			label.text = banks == null ? "" : string.Join("\n", banks.Select(b => b.id + ": " + b.coin + " coins, " + b.energy + " energy"));
		}
	}
}
