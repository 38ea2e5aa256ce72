/*
 * Holds inspector-assigned references to each pop-up screen and hands them out through read-only
 * properties. The first container to run Start becomes the static instance that get_instance
 * returns. Other code can reach any pop-up through that instance without holding its own
 * references.
 */
using UnityEngine;

public class PopUpContainer : MonoBehaviour
{

    #region Serialized Unity Fields
    /// <summary>
    /// Three entries, this one, m_purchase_cancelled and m_trade_in_confirmation, are plain
    /// GameObjects rather than typed components, so their properties return the object itself.
    /// </summary>
    [SerializeField] private GameObject m_connecting_to_iTunes = null;
    [SerializeField] private DailyBonusManager m_daily_bonus_screen = null;
    [SerializeField] private ExitPopup m_exit_confirmation = null;
	[SerializeField] private MissionScreen m_mission_screen = null;
    [SerializeField] private OptionsScreen m_options_menu = null;
    [SerializeField] private PrizeLineTradeInLockedScreen m_prizeline_trade_in_locked = null;
    [SerializeField] private GameObject m_purchase_cancelled = null;
    /// <summary>
    /// The puzzle-complete and puzzle-reset entries are both PuzzleResetPopup components, held as
    /// two separate references that may point at different objects.
    /// </summary>
    [SerializeField] private PuzzleResetPopup m_puzzle_complete_popup = null;
    [SerializeField] private PuzzleResetPopup m_puzzle_reset_popup = null;
    [SerializeField] private PuzzleRewardPopup m_puzzle_reward_popup = null;
    [SerializeField] private RespawnPopupScreen m_respawn_popup = null;
    [SerializeField] private ShopScreenPopUpCannotAfford m_shop_cannot_afford = null;
    [SerializeField] private ShopScreenPopUpConfirmPurchase m_shop_confirm_purchase = null;
    [SerializeField] private ShopScreenPopUpItemLocked m_shop_item_locked = null;
    [SerializeField] private GameObject m_trade_in_confirmation = null;
    [SerializeField] private PrizeTradeInScreen m_trade_in_individual_prize_menu = null;
    [SerializeField] private PrizelineTradeInScreen m_trade_in_prizeline_menu = null;
    [SerializeField] private WelcomeScreen m_welcome_screen_popup = null;
	[SerializeField] private GenericPopup m_generic_popup = null;
	[SerializeField] private MysteryRewardPopup m_mystery_reward_popup = null;
    #endregion

    #region Member Variables
    /// <summary>
    /// Shared by every container; it is set only in Start and is never cleared in this class.
    /// </summary>
    private static PopUpContainer s_instance = null;
    #endregion

    #region Member Properties
        /// <summary>
        /// Each property returns the field as assigned, so an entry left empty in the inspector
        /// comes back as null.
        /// </summary>
        public GameObject ConnectingToiTunes { get { return m_connecting_to_iTunes; } }
        public DailyBonusManager DailyBonusScreen { get { return m_daily_bonus_screen; } }
        public ExitPopup ExitConfirmation { get { return m_exit_confirmation; } }
		public MissionScreen MissionScreenPopup { get { return m_mission_screen; } }
        public OptionsScreen OptionsMenu { get { return m_options_menu; } }
        public PrizeLineTradeInLockedScreen PrizelineTradeInLocked { get { return m_prizeline_trade_in_locked; } }
        public GameObject PurchaseCancelled { get { return m_purchase_cancelled; } }
        public PuzzleResetPopup PuzzleCompletePopup { get { return m_puzzle_complete_popup; } }
        public PuzzleResetPopup PuzzleResetPopup { get { return m_puzzle_reset_popup; } }
        public PuzzleRewardPopup PuzzleRewardPopup { get { return m_puzzle_reward_popup; } }
        public RespawnPopupScreen RespawnPopup { get { return m_respawn_popup; } }
        public ShopScreenPopUpCannotAfford ShopCannotAfford { get { return m_shop_cannot_afford; } }
        public ShopScreenPopUpConfirmPurchase ShopConfirmPurchase { get { return m_shop_confirm_purchase; } }
        public ShopScreenPopUpItemLocked ShopItemLocked { get { return m_shop_item_locked; } }
        public GameObject TradeInConfirmation { get { return m_trade_in_confirmation; } }
        public PrizeTradeInScreen TradeInIndividualPrizeMenu { get { return m_trade_in_individual_prize_menu; } }
        public PrizelineTradeInScreen TradeInPrizelineMenu { get { return m_trade_in_prizeline_menu; } }
        public WelcomeScreen WelcomeScreenPopup { get { return m_welcome_screen_popup; } }
		public GenericPopup GenericPopup { get { return m_generic_popup; } }
		public MysteryRewardPopup MysteryRewardPopup { get { return m_mystery_reward_popup; } }

    #endregion

    #region Functions

    void Start()
    {
        // A second container leaves the first in place, so get_instance keeps returning the first
        // one.
        if(s_instance == null)
        {
            s_instance = this;
        }
    }

    /// <summary>
    /// Returns null until some container's Start has run, so a call from another object's Awake, or
    /// before the first frame, can get null.
    /// </summary>
    public static PopUpContainer get_instance()
    {
        return s_instance;
    }
    #endregion
}
