#pragma warning disable 1591

namespace AldeRo {
	
	
	// 第二部分: Designer 中没有的资源类和字符串 (资源文件各自声明)
	public partial class Resource {
		
		public partial class Animation {
			
			// aapt resource value: 0x7f010000
			public const int actrank_slide_up_out = 2130771968;
			
			// aapt resource value: 0x7f010001
			public const int actrank_slide_up_stay = 2130771969;
			
			static Animation() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f070000
			public const int SplashAd = 2131165184;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f080000
			public const int action_carfind_refresh = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int action_carfind_to_order = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int CarFindMsgTitle = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int carfindordertoolbar = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int carfindordertoolbarrefresh = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int CarFindTitle = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int chatactivity_menu_message_set = 2131230726;
			
			// aapt resource value: 0x7f080007
			public const int chatactivity_menu_report = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int cuiMainBusinessCenterType = 2131230728;
			
			// aapt resource value: 0x7f080009
			public const int cuiMainMaterialCenterPublishTile = 2131230729;
			
			// aapt resource value: 0x7f08000a
			public const int cuiMainMaterialCenterPublishToolBar = 2131230730;
			
			// aapt resource value: 0x7f08000b
			public const int cuitoolbar = 2131230731;
			
			// aapt resource value: 0x7f08000c
			public const int cuiToolBar = 2131230732;
			
			// aapt resource value: 0x7f08000d
			public const int cuiViewPager = 2131230733;
			
			// aapt resource value: 0x7f08000e
			public const int cuiwebview = 2131230734;
			
			// aapt resource value: 0x7f08000f
			public const int custom_title = 2131230735;
			
			// aapt resource value: 0x7f080010
			public const int custom_toolbar = 2131230736;
			
			// aapt resource value: 0x7f080011
			public const int evsanoToolbar = 2131230737;
			
			// aapt resource value: 0x7f080012
			public const int evsanoToolBarTitle = 2131230738;
			
			// aapt resource value: 0x7f080013
			public const int ivSplashADShow = 2131230739;
			
			// aapt resource value: 0x7f080014
			public const int mainchatcenter_toolbar = 2131230740;
			
			// aapt resource value: 0x7f080015
			public const int mainchatcenteruser_toolbar = 2131230741;
			
			// aapt resource value: 0x7f080016
			public const int mainchatofficial_toolbar = 2131230742;
			
			// aapt resource value: 0x7f080017
			public const int mainMineAccountCashTitle = 2131230743;
			
			// aapt resource value: 0x7f080018
			public const int mainMineAccountTitle = 2131230744;
			
			// aapt resource value: 0x7f080019
			public const int moneyshow_toolbar = 2131230745;
			
			// aapt resource value: 0x7f08001a
			public const int moneyshow_toolbar_title = 2131230746;
			
			// aapt resource value: 0x7f08001b
			public const int nav_idOpenBrowser = 2131230747;
			
			// aapt resource value: 0x7f08001c
			public const int navigation = 2131230748;
			
			// aapt resource value: 0x7f08001d
			public const int navigation_business = 2131230749;
			
			// aapt resource value: 0x7f08001e
			public const int navigation_carget = 2131230750;
			
			// aapt resource value: 0x7f08001f
			public const int navigation_carlist = 2131230751;
			
			// aapt resource value: 0x7f080020
			public const int navigation_carmine = 2131230752;
			
			// aapt resource value: 0x7f080021
			public const int navigation_carorder = 2131230753;
			
			// aapt resource value: 0x7f080022
			public const int navigation_chat = 2131230754;
			
			// aapt resource value: 0x7f080023
			public const int navigation_factory = 2131230755;
			
			// aapt resource value: 0x7f080024
			public const int navigation_material = 2131230756;
			
			// aapt resource value: 0x7f080025
			public const int navigation_mine = 2131230757;
			
			// aapt resource value: 0x7f080026
			public const int Refresh = 2131230758;
			
			// aapt resource value: 0x7f080027
			public const int title = 2131230759;
			
			// aapt resource value: 0x7f080028
			public const int tool_bar = 2131230760;
			
			// aapt resource value: 0x7f080029
			public const int toolbar = 2131230761;
			
			// aapt resource value: 0x7f08002a
			public const int toolbarChatCenterSet = 2131230762;
			
			// aapt resource value: 0x7f08002b
			public const int toolbarCuiMainMineCenter = 2131230763;
			
			// aapt resource value: 0x7f08002c
			public const int toolBarMoneyPublish = 2131230764;
			
			// aapt resource value: 0x7f08002d
			public const int toolbarTitle = 2131230765;
			
			// aapt resource value: 0x7f08002e
			public const int tV_cuiMainMineCenter = 2131230766;
			
			// aapt resource value: 0x7f08002f
			public const int tv_mainchatcenter_title = 2131230767;
			
			// aapt resource value: 0x7f080030
			public const int tv_mainchatcenteruser_title = 2131230768;
			
			// aapt resource value: 0x7f080031
			public const int tv_mainchatofficial_title = 2131230769;
			
			// aapt resource value: 0x7f080032
			public const int tv_no_head_title = 2131230770;
			
			// aapt resource value: 0x7f080033
			public const int tv_title = 2131230771;
			
			// aapt resource value: 0x7f080034
			public const int tvcarfindordertoolbarname = 2131230772;
			
			// aapt resource value: 0x7f080035
			public const int tvcuititle = 2131230773;
			
			// aapt resource value: 0x7f080036
			public const int tvgdCenterName = 2131230774;
			
			// aapt resource value: 0x7f080037
			public const int tvMoneyPublishName = 2131230775;
			
			// aapt resource value: 0x7f080038
			public const int tvRequestUrl = 2131230776;
			
			// aapt resource value: 0x7f080039
			public const int tvTitle = 2131230777;
			
			// aapt resource value: 0x7f08003a
			public const int webviewCuiMainMineCenter = 2131230778;
			
			// aapt resource value: 0x7f08003b
			public const int webviewOpenVip = 2131230779;
			
			// aapt resource value: 0x7f08003c
			public const int webviewRegister = 2131230780;
			
			// aapt resource value: 0x7f08003d
			public const int wv_mainfactorymine = 2131230781;
			
			// aapt resource value: 0x7f08003e
			public const int wv_mainmaterial = 2131230782;
			
			// aapt resource value: 0x7f08003f
			public const int wv_mainmaterialcenter = 2131230783;
			
			// aapt resource value: 0x7f080040
			public const int wv_moneyshow = 2131230784;
			
			// aapt resource value: 0x7f080041
			public const int wv_no_head_content = 2131230785;
			
			// aapt resource value: 0x7f080042
			public const int wv_show_splashAd = 2131230786;
			
			// aapt resource value: 0x7f080043
			public const int wvCarFind = 2131230787;
			
			// aapt resource value: 0x7f080044
			public const int wvCarFindMsg = 2131230788;
			
			// aapt resource value: 0x7f080045
			public const int wvCarFindOrder = 2131230789;
			
			// aapt resource value: 0x7f080046
			public const int wvGuide = 2131230790;
			
			// aapt resource value: 0x7f080047
			public const int wvLogin = 2131230791;
			
			// aapt resource value: 0x7f080048
			public const int wvMainB = 2131230792;
			
			// aapt resource value: 0x7f080049
			public const int wvMainBusinessCenter = 2131230793;
			
			// aapt resource value: 0x7f08004a
			public const int wvMainCarGet = 2131230794;
			
			// aapt resource value: 0x7f08004b
			public const int wvMainCarList = 2131230795;
			
			// aapt resource value: 0x7f08004c
			public const int wvMainCarListCenter = 2131230796;
			
			// aapt resource value: 0x7f08004d
			public const int wvMainCarOrder = 2131230797;
			
			// aapt resource value: 0x7f08004e
			public const int wvMainChat = 2131230798;
			
			// aapt resource value: 0x7f08004f
			public const int wvMainChatCenter = 2131230799;
			
			// aapt resource value: 0x7f080050
			public const int wvMainChatCenterUser = 2131230800;
			
			// aapt resource value: 0x7f080051
			public const int wvMainChatOfficial = 2131230801;
			
			// aapt resource value: 0x7f080052
			public const int wvMainFactory = 2131230802;
			
			// aapt resource value: 0x7f080053
			public const int wvMainFactoryCenter = 2131230803;
			
			// aapt resource value: 0x7f080054
			public const int wvMainMaterialCenterPublish = 2131230804;
			
			// aapt resource value: 0x7f080055
			public const int wvMainMine = 2131230805;
			
			// aapt resource value: 0x7f080056
			public const int wvMainMineAccount = 2131230806;
			
			// aapt resource value: 0x7f080057
			public const int wvMainMineAccountCash = 2131230807;
			
			// aapt resource value: 0x7f080058
			public const int wvMainMyPage = 2131230808;
			
			// aapt resource value: 0x7f080059
			public const int wvMainMyPageCenter = 2131230809;
			
			// aapt resource value: 0x7f08005a
			public const int wvMoneyOrder = 2131230810;
			
			// aapt resource value: 0x7f08005b
			public const int wvMoneyPublish = 2131230811;
			
			// aapt resource value: 0x7f08005c
			public const int wvRegisterCenter = 2131230812;
			
			// aapt resource value: 0x7f08005d
			public const int wvSystemMaintain = 2131230813;
			
			// aapt resource value: 0x7f08005e
			public const int wvUpdate = 2131230814;
			
			// aapt resource value: 0x7f08005f
			public const int wvWXPayEntry = 2131230815;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f10007f
			public const int phone_info_url = 2131755135;
			
			// aapt resource value: 0x7f100080
			public const int wechatpay_key = 2131755136;
			
			// aapt resource value: 0x7f100081
			public const int wechatpay_url = 2131755137;
			
		}
	}
}
#pragma warning restore 1591
