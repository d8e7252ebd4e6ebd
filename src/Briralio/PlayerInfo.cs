/*
 * Holds one player's persistent record: id, choice, element, name, input device and stats. The
 * record can exist before its Player object does. Stats start from defaults that include a lives
 * perk, and UpdateStats copies them from the live Player when one is attached. Instances sort by
 * id.
 */
using UnityEngine;
using InControl;


namespace Briralio
{
	[System.Serializable]
	public class PlayerInfo : System.IComparable<PlayerInfo>
	{
		public Player m_Player { get; private set; }
		/// <summary>
		/// These three read the serialized stats, not the live Player, so they are current only
		/// after UpdateStats.
		/// </summary>
		public int Lives { get { return stats.lives; } }
		public float Health01 { get { return stats.health01; } }
		public int AbilityPoints { get { return stats.ability; } }
		public int playerChoiceId { get; private set; }
		public bool HasRetired { get; private set; }

		public InputDevice inputDevice { get; private set; }

		// player info
		public int id;
		public string m_name;
		public ElementalAffinityType elementType;
		[Space]
		public PlayerStats stats;

		// default
		internal const int DEFAULT_SPECIAL = 1;
		internal const float DEFAULT_HP_01 = 1;
		internal const int DEFAULT_LIVES = 2;

		/// <summary>
		/// Every public constructor chains here, so each record starts not retired.
		/// </summary>
		private PlayerInfo() 
		{
			UpdateRetiredStatus(false);
		}

		public PlayerInfo(int id, InputDevice inputDevice): this()
		{
			this.id = id;
			UpdatePlayerChoiceID(id);
			this.inputDevice = inputDevice;
			stats = new PlayerStats(GetDefaultLives(), DEFAULT_HP_01, DEFAULT_SPECIAL, 0);
		}

		public PlayerInfo(int id, int playerChoiceId, InputDevice inputDevice): this()
		{
			this.id = id;
			UpdatePlayerChoiceID(playerChoiceId);
			this.inputDevice = inputDevice;
			stats = new PlayerStats(GetDefaultLives(), DEFAULT_HP_01, DEFAULT_SPECIAL, 0);
		}

		/// <summary>
		/// Chains to the two-argument constructor, so the choice id equals id.
		/// </summary>
		public PlayerInfo(Player player, int id, InputDevice inputDevice): this(id, inputDevice)
		{
			m_Player = player;
		}

		private int GetDefaultLives()
		{
			// For example, a perk value of 1 gives 2 + 1 = 3 starting lives.
			return DEFAULT_LIVES + ServiceLocator<AchievementProvider>.GetService().GetPerkValue(AchievementID.COLLECT_EXTRA_LIVES);
		}

		public void UpdatePlayerChoiceID(int i)
		{
			// The element is offset by one from the choice, so choice 0 maps to enum value 1.
			elementType = (ElementalAffinityType)(i + 1);
			playerChoiceId = i;
		}
			
		public void UpdateInputDevice(InputDevice device)
		{
			inputDevice = device;

			// Without a Player only the stored device changes. With one, its input handler is cast
			// to the InControl handler.
			if (!m_Player) { return; }
			(m_Player.m_InputHandler as InputHandler_InControl).SetInputDevice(device);
		}

		public void UpdatePlayerName(string s)
		{
			m_name = s;
		}

		public void UpdateStats()
		{
			if (!m_Player) { return; }
			stats.ability = m_Player.SpecialPoints;
			stats.lives = m_Player.Lives;
			stats.health01 = m_Player.Health01;
		}

		public void UpdatePlayer(Player p)
		{
			m_Player = p;
		}

		public void UpdateRetiredStatus(bool value)
		{
			HasRetired = value;
		}

		/// <summary>
		/// Sorts by id in ascending order; a null other throws.
		/// </summary>
		public int CompareTo(PlayerInfo other)
		{
			return id.CompareTo(other.id);
		}
	}
}
