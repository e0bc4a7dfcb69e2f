#pragma warning disable 1591

namespace AldeRo {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		public partial class Layout {
				
			// aapt resource value: 0x7f0b0000
			public const int abc_action_bar_title_item = 2131427328;
				
			// aapt resource value: 0x7f0b0001
			public const int abc_action_bar_up_container = 2131427329;
				
			// aapt resource value: 0x7f0b0002
			public const int abc_action_menu_item_layout = 2131427330;
				
			// aapt resource value: 0x7f0b0003
			public const int abc_action_menu_layout = 2131427331;
				
			// aapt resource value: 0x7f0b0004
			public const int abc_action_mode_bar = 2131427332;
				
			// aapt resource value: 0x7f0b0005
			public const int abc_action_mode_close_item_material = 2131427333;
				
			// aapt resource value: 0x7f0b0006
			public const int abc_activity_chooser_view = 2131427334;
				
			// aapt resource value: 0x7f0b0007
			public const int abc_activity_chooser_view_list_item = 2131427335;
				
			// aapt resource value: 0x7f0b0008
			public const int abc_alert_dialog_button_bar_material = 2131427336;
				
			// aapt resource value: 0x7f0b0009
			public const int abc_alert_dialog_material = 2131427337;
				
			// aapt resource value: 0x7f0b000a
			public const int abc_alert_dialog_title_material = 2131427338;
				
			// aapt resource value: 0x7f0b000b
			public const int abc_cascading_menu_item_layout = 2131427339;
				
			// aapt resource value: 0x7f0b000c
			public const int abc_dialog_title_material = 2131427340;
				
			// aapt resource value: 0x7f0b000d
			public const int abc_expanded_menu_layout = 2131427341;
				
			// aapt resource value: 0x7f0b000e
			public const int abc_list_menu_item_checkbox = 2131427342;
				
			// aapt resource value: 0x7f0b000f
			public const int abc_list_menu_item_icon = 2131427343;
				
			// aapt resource value: 0x7f0b0010
			public const int abc_list_menu_item_layout = 2131427344;
				
			// aapt resource value: 0x7f0b0011
			public const int abc_list_menu_item_radio = 2131427345;
				
			// aapt resource value: 0x7f0b0012
			public const int abc_popup_menu_header_item_layout = 2131427346;
				
			// aapt resource value: 0x7f0b0013
			public const int abc_popup_menu_item_layout = 2131427347;
				
			// aapt resource value: 0x7f0b0014
			public const int abc_screen_content_include = 2131427348;
				
			// aapt resource value: 0x7f0b0015
			public const int abc_screen_simple = 2131427349;
				
			// aapt resource value: 0x7f0b0016
			public const int abc_screen_simple_overlay_action_mode = 2131427350;
				
			// aapt resource value: 0x7f0b0017
			public const int abc_screen_toolbar = 2131427351;
				
			// aapt resource value: 0x7f0b0018
			public const int abc_search_dropdown_item_icons_2line = 2131427352;
				
			// aapt resource value: 0x7f0b0019
			public const int abc_search_view = 2131427353;
				
			// aapt resource value: 0x7f0b001a
			public const int abc_select_dialog_material = 2131427354;
				
			// aapt resource value: 0x7f0b001b
			public const int abc_tooltip = 2131427355;
				
			// aapt resource value: 0x7f0b001c
			public const int activity_carfind = 2131427356;
				
			// aapt resource value: 0x7f0b001d
			public const int activity_carfindmsg = 2131427357;
				
			// aapt resource value: 0x7f0b001e
			public const int activity_carfindorder = 2131427358;
				
			// aapt resource value: 0x7f0b001f
			public const int activity_carfindpublish = 2131427359;
				
			// aapt resource value: 0x7f0b0020
			public const int activity_findpwd = 2131427360;
				
			// aapt resource value: 0x7f0b0021
			public const int activity_guide = 2131427361;
				
			// aapt resource value: 0x7f0b0022
			public const int activity_login = 2131427362;
				
			// aapt resource value: 0x7f0b0023
			public const int activity_logincenter = 2131427363;
				
			// aapt resource value: 0x7f0b0024
			public const int activity_main = 2131427364;
				
			// aapt resource value: 0x7f0b0025
			public const int activity_mainbusiness = 2131427365;
				
			// aapt resource value: 0x7f0b0026
			public const int activity_mainbusinesscenter = 2131427366;
				
			// aapt resource value: 0x7f0b0027
			public const int activity_maincarget = 2131427367;
				
			// aapt resource value: 0x7f0b0028
			public const int activity_maincarlist = 2131427368;
				
			// aapt resource value: 0x7f0b0029
			public const int activity_maincarlistcenter = 2131427369;
				
			// aapt resource value: 0x7f0b002a
			public const int activity_maincarorder = 2131427370;
				
			// aapt resource value: 0x7f0b002b
			public const int activity_mainchat = 2131427371;
				
			// aapt resource value: 0x7f0b002c
			public const int activity_mainchatcenter = 2131427372;
				
			// aapt resource value: 0x7f0b002d
			public const int activity_mainchatcenteruser = 2131427373;
				
			// aapt resource value: 0x7f0b002e
			public const int activity_mainchatfans = 2131427374;
				
			// aapt resource value: 0x7f0b002f
			public const int activity_mainchatofficial = 2131427375;
				
			// aapt resource value: 0x7f0b0030
			public const int activity_mainfactory = 2131427376;
				
			// aapt resource value: 0x7f0b0031
			public const int activity_mainfactorycenter = 2131427377;
				
			// aapt resource value: 0x7f0b0032
			public const int activity_mainfactorymine = 2131427378;
				
			// aapt resource value: 0x7f0b0033
			public const int activity_mainmaterial = 2131427379;
				
			// aapt resource value: 0x7f0b0034
			public const int activity_mainmaterialcenter = 2131427380;
				
			// aapt resource value: 0x7f0b0035
			public const int activity_mainmaterialcenterpublish = 2131427381;
				
			// aapt resource value: 0x7f0b0036
			public const int activity_mainmine = 2131427382;
				
			// aapt resource value: 0x7f0b0037
			public const int activity_mainmineaccount = 2131427383;
				
			// aapt resource value: 0x7f0b0038
			public const int activity_mainmineaccountcash = 2131427384;
				
			// aapt resource value: 0x7f0b0039
			public const int activity_mainminecenter = 2131427385;
				
			// aapt resource value: 0x7f0b003a
			public const int activity_mainminecenterpublish = 2131427386;
				
			// aapt resource value: 0x7f0b003b
			public const int activity_mainmypage = 2131427387;
				
			// aapt resource value: 0x7f0b003c
			public const int activity_mainmypagecenter = 2131427388;
				
			// aapt resource value: 0x7f0b003d
			public const int activity_moneyorder = 2131427389;
				
			// aapt resource value: 0x7f0b003e
			public const int activity_moneypublish = 2131427390;
				
			// aapt resource value: 0x7f0b003f
			public const int activity_moneyshow = 2131427391;
				
			// aapt resource value: 0x7f0b0040
			public const int activity_moneyshowpublish = 2131427392;
				
			// aapt resource value: 0x7f0b0041
			public const int activity_openvip = 2131427393;
				
			// aapt resource value: 0x7f0b0042
			public const int activity_register = 2131427394;
				
			// aapt resource value: 0x7f0b0043
			public const int activity_registercenter = 2131427395;
				
			// aapt resource value: 0x7f0b0044
			public const int activity_showmainad = 2131427396;
				
			// aapt resource value: 0x7f0b0045
			public const int activity_showsplashad = 2131427397;
				
			// aapt resource value: 0x7f0b0046
			public const int activity_splashad = 2131427398;
				
			// aapt resource value: 0x7f0b0047
			public const int activity_systemmaintain = 2131427399;
				
			// aapt resource value: 0x7f0b0048
			public const int activity_update = 2131427400;
				
			// aapt resource value: 0x7f0b0049
			public const int activity_webviewerror = 2131427401;
				
			// aapt resource value: 0x7f0b004a
			public const int activity_wxpayentry = 2131427402;
				
			// aapt resource value: 0x7f0b004b
			public const int browser_actions_context_menu_page = 2131427403;
				
			// aapt resource value: 0x7f0b004c
			public const int browser_actions_context_menu_row = 2131427404;
				
			// aapt resource value: 0x7f0b004d
			public const int custom_dialog = 2131427405;
				
			// aapt resource value: 0x7f0b004e
			public const int design_bottom_navigation_item = 2131427406;
				
			// aapt resource value: 0x7f0b004f
			public const int design_bottom_sheet_dialog = 2131427407;
				
			// aapt resource value: 0x7f0b0050
			public const int design_layout_snackbar = 2131427408;
				
			// aapt resource value: 0x7f0b0051
			public const int design_layout_snackbar_include = 2131427409;
				
			// aapt resource value: 0x7f0b0052
			public const int design_layout_tab_icon = 2131427410;
				
			// aapt resource value: 0x7f0b0053
			public const int design_layout_tab_text = 2131427411;
				
			// aapt resource value: 0x7f0b0054
			public const int design_menu_item_action_area = 2131427412;
				
			// aapt resource value: 0x7f0b0055
			public const int design_navigation_item = 2131427413;
				
			// aapt resource value: 0x7f0b0056
			public const int design_navigation_item_header = 2131427414;
				
			// aapt resource value: 0x7f0b0057
			public const int design_navigation_item_separator = 2131427415;
				
			// aapt resource value: 0x7f0b0058
			public const int design_navigation_item_subheader = 2131427416;
				
			// aapt resource value: 0x7f0b0059
			public const int design_navigation_menu = 2131427417;
				
			// aapt resource value: 0x7f0b005a
			public const int design_navigation_menu_item = 2131427418;
				
			// aapt resource value: 0x7f0b005b
			public const int design_text_input_end_icon = 2131427419;
				
			// aapt resource value: 0x7f0b005c
			public const int design_text_input_start_icon = 2131427420;
				
			// aapt resource value: 0x7f0b005d
			public const int material_chip_input_combo = 2131427421;
				
			// aapt resource value: 0x7f0b005e
			public const int material_clock_display = 2131427422;
				
			// aapt resource value: 0x7f0b005f
			public const int material_clock_display_divider = 2131427423;
				
			// aapt resource value: 0x7f0b0060
			public const int material_clock_period_toggle = 2131427424;
				
			// aapt resource value: 0x7f0b0061
			public const int material_clock_period_toggle_land = 2131427425;
				
			// aapt resource value: 0x7f0b0062
			public const int material_clockface_textview = 2131427426;
				
			// aapt resource value: 0x7f0b0063
			public const int material_clockface_view = 2131427427;
				
			// aapt resource value: 0x7f0b0064
			public const int material_radial_view_group = 2131427428;
				
			// aapt resource value: 0x7f0b0065
			public const int material_textinput_timepicker = 2131427429;
				
			// aapt resource value: 0x7f0b0066
			public const int material_time_chip = 2131427430;
				
			// aapt resource value: 0x7f0b0067
			public const int material_time_input = 2131427431;
				
			// aapt resource value: 0x7f0b0068
			public const int material_timepicker = 2131427432;
				
			// aapt resource value: 0x7f0b0069
			public const int material_timepicker_dialog = 2131427433;
				
			// aapt resource value: 0x7f0b006a
			public const int material_timepicker_textinput_display = 2131427434;
				
			// aapt resource value: 0x7f0b006b
			public const int mtrl_alert_dialog = 2131427435;
				
			// aapt resource value: 0x7f0b006c
			public const int mtrl_alert_dialog_actions = 2131427436;
				
			// aapt resource value: 0x7f0b006d
			public const int mtrl_alert_dialog_title = 2131427437;
				
			// aapt resource value: 0x7f0b006e
			public const int mtrl_alert_select_dialog_item = 2131427438;
				
			// aapt resource value: 0x7f0b006f
			public const int mtrl_alert_select_dialog_multichoice = 2131427439;
				
			// aapt resource value: 0x7f0b0070
			public const int mtrl_alert_select_dialog_singlechoice = 2131427440;
				
			// aapt resource value: 0x7f0b0071
			public const int mtrl_calendar_day = 2131427441;
				
			// aapt resource value: 0x7f0b0072
			public const int mtrl_calendar_day_of_week = 2131427442;
				
			// aapt resource value: 0x7f0b0073
			public const int mtrl_calendar_days_of_week = 2131427443;
				
			// aapt resource value: 0x7f0b0074
			public const int mtrl_calendar_horizontal = 2131427444;
				
			// aapt resource value: 0x7f0b0075
			public const int mtrl_calendar_month = 2131427445;
				
			// aapt resource value: 0x7f0b0076
			public const int mtrl_calendar_month_labeled = 2131427446;
				
			// aapt resource value: 0x7f0b0077
			public const int mtrl_calendar_month_navigation = 2131427447;
				
			// aapt resource value: 0x7f0b0078
			public const int mtrl_calendar_months = 2131427448;
				
			// aapt resource value: 0x7f0b0079
			public const int mtrl_calendar_vertical = 2131427449;
				
			// aapt resource value: 0x7f0b007a
			public const int mtrl_calendar_year = 2131427450;
				
			// aapt resource value: 0x7f0b007b
			public const int mtrl_layout_snackbar = 2131427451;
				
			// aapt resource value: 0x7f0b007c
			public const int mtrl_layout_snackbar_include = 2131427452;
				
			// aapt resource value: 0x7f0b007d
			public const int mtrl_picker_actions = 2131427453;
				
			// aapt resource value: 0x7f0b007e
			public const int mtrl_picker_dialog = 2131427454;
				
			// aapt resource value: 0x7f0b007f
			public const int mtrl_picker_fullscreen = 2131427455;
				
			// aapt resource value: 0x7f0b0080
			public const int mtrl_picker_header_dialog = 2131427456;
				
			// aapt resource value: 0x7f0b0081
			public const int mtrl_picker_header_fullscreen = 2131427457;
				
			// aapt resource value: 0x7f0b0082
			public const int mtrl_picker_header_selection_text = 2131427458;
				
			// aapt resource value: 0x7f0b0083
			public const int mtrl_picker_header_title_text = 2131427459;
				
			// aapt resource value: 0x7f0b0084
			public const int mtrl_picker_header_toggle = 2131427460;
				
			// aapt resource value: 0x7f0b0085
			public const int mtrl_picker_text_input_date = 2131427461;
				
			// aapt resource value: 0x7f0b0086
			public const int mtrl_picker_text_input_date_range = 2131427462;
				
			// aapt resource value: 0x7f0b0087
			public const int notification_action = 2131427463;
				
			// aapt resource value: 0x7f0b0088
			public const int notification_action_tombstone = 2131427464;
				
			// aapt resource value: 0x7f0b0089
			public const int notification_template_custom_big = 2131427465;
				
			// aapt resource value: 0x7f0b008a
			public const int notification_template_icon_group = 2131427466;
				
			// aapt resource value: 0x7f0b008b
			public const int notification_template_part_chronometer = 2131427467;
				
			// aapt resource value: 0x7f0b008c
			public const int notification_template_part_time = 2131427468;
				
			// aapt resource value: 0x7f0b008d
			public const int select_dialog_item_material = 2131427469;
				
			// aapt resource value: 0x7f0b008e
			public const int select_dialog_multichoice_material = 2131427470;
				
			// aapt resource value: 0x7f0b008f
			public const int select_dialog_singlechoice_material = 2131427471;
				
			// aapt resource value: 0x7f0b0090
			public const int support_simple_spinner_dropdown_item = 2131427472;
				
			// aapt resource value: 0x7f0b0091
			public const int test_action_chip = 2131427473;
				
			// aapt resource value: 0x7f0b0092
			public const int test_chip_zero_corner_radius = 2131427474;
				
			// aapt resource value: 0x7f0b0093
			public const int test_design_checkbox = 2131427475;
				
			// aapt resource value: 0x7f0b0094
			public const int test_design_radiobutton = 2131427476;
				
			// aapt resource value: 0x7f0b0095
			public const int test_reflow_chipgroup = 2131427477;
				
			// aapt resource value: 0x7f0b0096
			public const int test_toolbar = 2131427478;
				
			// aapt resource value: 0x7f0b0097
			public const int test_toolbar_custom_background = 2131427479;
				
			// aapt resource value: 0x7f0b0098
			public const int test_toolbar_elevation = 2131427480;
				
			// aapt resource value: 0x7f0b0099
			public const int test_toolbar_surface = 2131427481;
				
			// aapt resource value: 0x7f0b009a
			public const int text_view_with_line_height_from_appearance = 2131427482;
				
			// aapt resource value: 0x7f0b009b
			public const int text_view_with_line_height_from_layout = 2131427483;
				
			// aapt resource value: 0x7f0b009c
			public const int text_view_with_line_height_from_style = 2131427484;
				
			// aapt resource value: 0x7f0b009d
			public const int text_view_with_theme_line_height = 2131427485;
				
			// aapt resource value: 0x7f0b009e
			public const int text_view_without_line_height = 2131427486;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
				
			// aapt resource value: 0x7f0c0000
			public const int navigation = 2131492864;
				
			// aapt resource value: 0x7f0c0001
			public const int navigationcar = 2131492865;
				
			// aapt resource value: 0x7f0c0002
			public const int toolbar_ad = 2131492866;
				
			// aapt resource value: 0x7f0c0003
			public const int toolbar_carfind = 2131492867;
				
			// aapt resource value: 0x7f0c0004
			public const int toolbar_carfindorder = 2131492868;
				
			// aapt resource value: 0x7f0c0005
			public const int toolbar_carmain = 2131492869;
				
			// aapt resource value: 0x7f0c0006
			public const int toolbar_mainchatcenter = 2131492870;
				
			// aapt resource value: 0x7f0c0007
			public const int toolbar_openvip = 2131492871;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public partial class Mipmap {
				
			// aapt resource value: 0x7f0d0000
			public const int ic_launcher = 2131558400;
				
			// aapt resource value: 0x7f0d0001
			public const int ic_launcher_foreground = 2131558401;
				
			// aapt resource value: 0x7f0d0002
			public const int ic_launcher_round = 2131558402;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public partial class Raw {
				
			// aapt resource value: 0x7f0f0000
			public const int guidemusic = 2131689472;
				
			// aapt resource value: 0x7f0f0001
			public const int nosoundmusic = 2131689473;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class Plurals {
				
			// aapt resource value: 0x7f0e0000
			public const int mtrl_badge_content_description = 2131623936;
			
			static Plurals() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Plurals() {
			}
		}
		
		public partial class String {
				
			// aapt resource value: 0x7f100000
			public const int abc_action_bar_home_description = 2131755008;
				
			// aapt resource value: 0x7f100001
			public const int abc_action_bar_up_description = 2131755009;
				
			// aapt resource value: 0x7f100002
			public const int abc_action_menu_overflow_description = 2131755010;
				
			// aapt resource value: 0x7f100003
			public const int abc_action_mode_done = 2131755011;
				
			// aapt resource value: 0x7f100004
			public const int abc_activity_chooser_view_see_all = 2131755012;
				
			// aapt resource value: 0x7f100005
			public const int abc_activitychooserview_choose_application = 2131755013;
				
			// aapt resource value: 0x7f100006
			public const int abc_capital_off = 2131755014;
				
			// aapt resource value: 0x7f100007
			public const int abc_capital_on = 2131755015;
				
			// aapt resource value: 0x7f100008
			public const int abc_menu_alt_shortcut_label = 2131755016;
				
			// aapt resource value: 0x7f100009
			public const int abc_menu_ctrl_shortcut_label = 2131755017;
				
			// aapt resource value: 0x7f10000a
			public const int abc_menu_delete_shortcut_label = 2131755018;
				
			// aapt resource value: 0x7f10000b
			public const int abc_menu_enter_shortcut_label = 2131755019;
				
			// aapt resource value: 0x7f10000c
			public const int abc_menu_function_shortcut_label = 2131755020;
				
			// aapt resource value: 0x7f10000d
			public const int abc_menu_meta_shortcut_label = 2131755021;
				
			// aapt resource value: 0x7f10000e
			public const int abc_menu_shift_shortcut_label = 2131755022;
				
			// aapt resource value: 0x7f10000f
			public const int abc_menu_space_shortcut_label = 2131755023;
				
			// aapt resource value: 0x7f100010
			public const int abc_menu_sym_shortcut_label = 2131755024;
				
			// aapt resource value: 0x7f100011
			public const int abc_prepend_shortcut_label = 2131755025;
				
			// aapt resource value: 0x7f100012
			public const int abc_search_hint = 2131755026;
				
			// aapt resource value: 0x7f100013
			public const int abc_searchview_description_clear = 2131755027;
				
			// aapt resource value: 0x7f100014
			public const int abc_searchview_description_query = 2131755028;
				
			// aapt resource value: 0x7f100015
			public const int abc_searchview_description_search = 2131755029;
				
			// aapt resource value: 0x7f100016
			public const int abc_searchview_description_submit = 2131755030;
				
			// aapt resource value: 0x7f100017
			public const int abc_searchview_description_voice = 2131755031;
				
			// aapt resource value: 0x7f100018
			public const int abc_shareactionprovider_share_with = 2131755032;
				
			// aapt resource value: 0x7f100019
			public const int abc_shareactionprovider_share_with_application = 2131755033;
				
			// aapt resource value: 0x7f10001a
			public const int abc_toolbar_collapse_description = 2131755034;
				
			// aapt resource value: 0x7f10001b
			public const int app_name = 2131755035;
				
			// aapt resource value: 0x7f10001c
			public const int appbar_scrolling_view_behavior = 2131755036;
				
			// aapt resource value: 0x7f10001d
			public const int bottom_sheet_behavior = 2131755037;
				
			// aapt resource value: 0x7f10001e
			public const int bottomsheet_action_expand_halfway = 2131755038;
				
			// aapt resource value: 0x7f10001f
			public const int character_counter_content_description = 2131755039;
				
			// aapt resource value: 0x7f100020
			public const int character_counter_overflowed_content_description = 2131755040;
				
			// aapt resource value: 0x7f100021
			public const int character_counter_pattern = 2131755041;
				
			// aapt resource value: 0x7f100022
			public const int chip_text = 2131755042;
				
			// aapt resource value: 0x7f100023
			public const int clear_text_end_icon_content_description = 2131755043;
				
			// aapt resource value: 0x7f100024
			public const int copy_toast_msg = 2131755044;
				
			// aapt resource value: 0x7f100025
			public const int cw_code = 2131755045;
				
			// aapt resource value: 0x7f100026
			public const int error_icon_content_description = 2131755046;
				
			// aapt resource value: 0x7f100027
			public const int exposed_dropdown_menu_content_description = 2131755047;
				
			// aapt resource value: 0x7f100028
			public const int fab_transformation_scrim_behavior = 2131755048;
				
			// aapt resource value: 0x7f100029
			public const int fab_transformation_sheet_behavior = 2131755049;
				
			// aapt resource value: 0x7f10002a
			public const int fallback_menu_item_copy_link = 2131755050;
				
			// aapt resource value: 0x7f10002b
			public const int fallback_menu_item_open_in_browser = 2131755051;
				
			// aapt resource value: 0x7f10002c
			public const int fallback_menu_item_share_link = 2131755052;
				
			// aapt resource value: 0x7f10002d
			public const int hide_bottom_view_on_scroll_behavior = 2131755053;
				
			// aapt resource value: 0x7f10002e
			public const int icon_content_description = 2131755054;
				
			// aapt resource value: 0x7f10002f
			public const int item_view_role_description = 2131755055;
				
			// aapt resource value: 0x7f100030
			public const int material_clock_display_divider = 2131755056;
				
			// aapt resource value: 0x7f100031
			public const int material_clock_toggle_content_description = 2131755057;
				
			// aapt resource value: 0x7f100032
			public const int material_hour_selection = 2131755058;
				
			// aapt resource value: 0x7f100033
			public const int material_hour_suffix = 2131755059;
				
			// aapt resource value: 0x7f100034
			public const int material_minute_selection = 2131755060;
				
			// aapt resource value: 0x7f100035
			public const int material_minute_suffix = 2131755061;
				
			// aapt resource value: 0x7f100036
			public const int material_slider_range_end = 2131755062;
				
			// aapt resource value: 0x7f100037
			public const int material_slider_range_start = 2131755063;
				
			// aapt resource value: 0x7f100038
			public const int material_timepicker_am = 2131755064;
				
			// aapt resource value: 0x7f100039
			public const int material_timepicker_clock_mode_description = 2131755065;
				
			// aapt resource value: 0x7f10003a
			public const int material_timepicker_hour = 2131755066;
				
			// aapt resource value: 0x7f10003b
			public const int material_timepicker_minute = 2131755067;
				
			// aapt resource value: 0x7f10003c
			public const int material_timepicker_pm = 2131755068;
				
			// aapt resource value: 0x7f10003d
			public const int material_timepicker_select_time = 2131755069;
				
			// aapt resource value: 0x7f10003e
			public const int material_timepicker_text_input_mode_description = 2131755070;
				
			// aapt resource value: 0x7f10003f
			public const int mtrl_badge_numberless_content_description = 2131755071;
				
			// aapt resource value: 0x7f100040
			public const int mtrl_chip_close_icon_content_description = 2131755072;
				
			// aapt resource value: 0x7f100041
			public const int mtrl_exceed_max_badge_number_content_description = 2131755073;
				
			// aapt resource value: 0x7f100042
			public const int mtrl_exceed_max_badge_number_suffix = 2131755074;
				
			// aapt resource value: 0x7f100043
			public const int mtrl_picker_a11y_next_month = 2131755075;
				
			// aapt resource value: 0x7f100044
			public const int mtrl_picker_a11y_prev_month = 2131755076;
				
			// aapt resource value: 0x7f100045
			public const int mtrl_picker_announce_current_selection = 2131755077;
				
			// aapt resource value: 0x7f100046
			public const int mtrl_picker_cancel = 2131755078;
				
			// aapt resource value: 0x7f100047
			public const int mtrl_picker_confirm = 2131755079;
				
			// aapt resource value: 0x7f100048
			public const int mtrl_picker_date_header_selected = 2131755080;
				
			// aapt resource value: 0x7f100049
			public const int mtrl_picker_date_header_title = 2131755081;
				
			// aapt resource value: 0x7f10004a
			public const int mtrl_picker_date_header_unselected = 2131755082;
				
			// aapt resource value: 0x7f10004b
			public const int mtrl_picker_day_of_week_column_header = 2131755083;
				
			// aapt resource value: 0x7f10004c
			public const int mtrl_picker_invalid_format = 2131755084;
				
			// aapt resource value: 0x7f10004d
			public const int mtrl_picker_invalid_format_example = 2131755085;
				
			// aapt resource value: 0x7f10004e
			public const int mtrl_picker_invalid_format_use = 2131755086;
				
			// aapt resource value: 0x7f10004f
			public const int mtrl_picker_invalid_range = 2131755087;
				
			// aapt resource value: 0x7f100050
			public const int mtrl_picker_navigate_to_year_description = 2131755088;
				
			// aapt resource value: 0x7f100051
			public const int mtrl_picker_out_of_range = 2131755089;
				
			// aapt resource value: 0x7f100052
			public const int mtrl_picker_range_header_only_end_selected = 2131755090;
				
			// aapt resource value: 0x7f100053
			public const int mtrl_picker_range_header_only_start_selected = 2131755091;
				
			// aapt resource value: 0x7f100054
			public const int mtrl_picker_range_header_selected = 2131755092;
				
			// aapt resource value: 0x7f100055
			public const int mtrl_picker_range_header_title = 2131755093;
				
			// aapt resource value: 0x7f100056
			public const int mtrl_picker_range_header_unselected = 2131755094;
				
			// aapt resource value: 0x7f100057
			public const int mtrl_picker_save = 2131755095;
				
			// aapt resource value: 0x7f100058
			public const int mtrl_picker_text_input_date_hint = 2131755096;
				
			// aapt resource value: 0x7f100059
			public const int mtrl_picker_text_input_date_range_end_hint = 2131755097;
				
			// aapt resource value: 0x7f10005a
			public const int mtrl_picker_text_input_date_range_start_hint = 2131755098;
				
			// aapt resource value: 0x7f10005b
			public const int mtrl_picker_text_input_day_abbr = 2131755099;
				
			// aapt resource value: 0x7f10005c
			public const int mtrl_picker_text_input_month_abbr = 2131755100;
				
			// aapt resource value: 0x7f10005d
			public const int mtrl_picker_text_input_year_abbr = 2131755101;
				
			// aapt resource value: 0x7f10005e
			public const int mtrl_picker_toggle_to_calendar_input_mode = 2131755102;
				
			// aapt resource value: 0x7f10005f
			public const int mtrl_picker_toggle_to_day_selection = 2131755103;
				
			// aapt resource value: 0x7f100060
			public const int mtrl_picker_toggle_to_text_input_mode = 2131755104;
				
			// aapt resource value: 0x7f100061
			public const int mtrl_picker_toggle_to_year_selection = 2131755105;
				
			// aapt resource value: 0x7f100062
			public const int my_guidetext = 2131755106;
				
			// aapt resource value: 0x7f100063
			public const int my_package = 2131755107;
				
			// aapt resource value: 0x7f100064
			public const int my_update = 2131755108;
				
			// aapt resource value: 0x7f100065
			public const int my_url = 2131755109;
				
			// aapt resource value: 0x7f100066
			public const int my_version = 2131755110;
				
			// aapt resource value: 0x7f100067
			public const int my_versionname = 2131755111;
				
			// aapt resource value: 0x7f100068
			public const int my_weburl = 2131755112;
				
			// aapt resource value: 0x7f100069
			public const int password_toggle_content_description = 2131755113;
				
			// aapt resource value: 0x7f10006a
			public const int path_password_eye = 2131755114;
				
			// aapt resource value: 0x7f10006b
			public const int path_password_eye_mask_strike_through = 2131755115;
				
			// aapt resource value: 0x7f10006c
			public const int path_password_eye_mask_visible = 2131755116;
				
			// aapt resource value: 0x7f10006d
			public const int path_password_strike_through = 2131755117;
				
			// aapt resource value: 0x7f10006e
			public const int search_menu_title = 2131755118;
				
			// aapt resource value: 0x7f10006f
			public const int status_bar_notification_info_overflow = 2131755119;
				
			// aapt resource value: 0x7f100070
			public const int title_business = 2131755120;
				
			// aapt resource value: 0x7f100071
			public const int title_carget = 2131755121;
				
			// aapt resource value: 0x7f100072
			public const int title_carlist = 2131755122;
				
			// aapt resource value: 0x7f100073
			public const int title_carmine = 2131755123;
				
			// aapt resource value: 0x7f100074
			public const int title_carorder = 2131755124;
				
			// aapt resource value: 0x7f100075
			public const int title_chat = 2131755125;
				
			// aapt resource value: 0x7f100076
			public const int title_factory = 2131755126;
				
			// aapt resource value: 0x7f100077
			public const int title_material = 2131755127;
				
			// aapt resource value: 0x7f100078
			public const int title_mine = 2131755128;
				
			// aapt resource value: 0x7f100079
			public const int toolbar_browseropen = 2131755129;
				
			// aapt resource value: 0x7f10007a
			public const int toolbar_refresh = 2131755130;
				
			// aapt resource value: 0x7f10007b
			public const int toolbar_report = 2131755131;
				
			// aapt resource value: 0x7f10007c
			public const int toolbar_search = 2131755132;
				
			// aapt resource value: 0x7f10007d
			public const int toolbar_set = 2131755133;
				
			// aapt resource value: 0x7f10007e
			public const int toolbar_share = 2131755134;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
