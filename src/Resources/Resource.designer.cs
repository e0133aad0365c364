// Resource ids of the app, as the Android build generates them from src/Resources.
namespace Dalvinia.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int bubble_50to75 = 0x7f020000;
			public const int bubble_above75 = 0x7f020001;
			public const int bubble_below50 = 0x7f020002;
			public const int bullet = 0x7f020003;
			public const int bullet_question = 0x7f020004;
			public const int down = 0x7f020005;
			public const int drawer_icon_info = 0x7f020006;
			public const int drawer_icon_library = 0x7f020007;
			public const int drawer_icon_settings = 0x7f020008;
			public const int ic_app = 0x7f020009;
			public const int layer_quiz_score_green = 0x7f02000a;
			public const int layer_quiz_score_orange = 0x7f02000b;
			public const int layer_quiz_score_red = 0x7f02000c;
			public const int score_high_bg = 0x7f02000d;
			public const int score_low_bg = 0x7f02000e;
			public const int score_medium_bg = 0x7f02000f;
			public const int score_unknown_bg = 0x7f020010;
			public const int up = 0x7f020011;
		}

		public partial class Layout
		{
			public const int ZoomImage = 0x7f030000;
			public const int activity_end_of_life = 0x7f030001;
			public const int activity_main = 0x7f030002;
			public const int activity_splash = 0x7f030003;
			public const int book_cell = 0x7f030004;
			public const int book_cell_menu = 0x7f030005;
			public const int browser = 0x7f030006;
			public const int drawer_header = 0x7f030007;
			public const int drawer_menu_cell = 0x7f030008;
			public const int drawer_menu_divider = 0x7f030009;
			public const int drawer_menu_subheader = 0x7f03000a;
			public const int drawer_menus = 0x7f03000b;
			public const int fragment_bookshelf = 0x7f03000c;
			public const int fragment_examiners = 0x7f03000d;
			public const int fragment_product_information = 0x7f03000e;
			public const int fragment_product_more = 0x7f03000f;
			public const int fragment_product_progress = 0x7f030010;
			public const int fragment_product_topic = 0x7f030011;
			public const int fragment_products = 0x7f030012;
			public const int info = 0x7f030013;
			public const int item_list_action = 0x7f030014;
			public const int item_quiz = 0x7f030015;
			public const int item_quiz_result = 0x7f030016;
			public const int item_quiz_result_score = 0x7f030017;
			public const int list_item_header = 0x7f030018;
			public const int list_item_title = 0x7f030019;
			public const int merge_content_list_layout = 0x7f03001a;
			public const int merge_fragment_grey_list_layout = 0x7f03001b;
			public const int product_layout = 0x7f03001c;
			public const int product_list_item = 0x7f03001d;
			public const int progress_row = 0x7f03001e;
			public const int progress_row_item = 0x7f03001f;
			public const int progress_row_no_score = 0x7f030020;
			public const int progress_row_quiz_history = 0x7f030021;
			public const int qualifications_list = 0x7f030022;
			public const int quiz_answer_item = 0x7f030023;
			public const int quiz_explanation_item = 0x7f030024;
			public const int quiz_main = 0x7f030025;
			public const int quiz_question_item = 0x7f030026;
			public const int quiz_review = 0x7f030027;
			public const int quiz_settings = 0x7f030028;
			public const int subject_cell = 0x7f030029;
			public const int subjects_layout = 0x7f03002a;
			public const int swipe_list_item = 0x7f03002b;
			public const int view_list_footer_20dp = 0x7f03002c;
			public const int view_product_topic = 0x7f03002d;
			public const int view_product_topic_menu = 0x7f03002e;
			public const int view_product_topic_swipe_hint = 0x7f03002f;
			public const int view_product_topics_spacer = 0x7f030030;
			public const int view_product_topics_start_quiz = 0x7f030031;
		}

		public partial class Animation
		{
			public const int slide_in_left = 0x7f040000;
			public const int slide_in_right = 0x7f040001;
			public const int slide_out_left = 0x7f040002;
			public const int slide_out_right = 0x7f040003;
		}

		public partial class Raw
		{
			public const int correct = 0x7f050000;
			public const int incorrect = 0x7f050001;
		}

		public partial class Color
		{
			public const int Blue200 = 0x7f060000;
			public const int Green200 = 0x7f060001;
			public const int Grey300 = 0x7f060002;
			public const int Grey400 = 0x7f060003;
			public const int Red100 = 0x7f060004;
			public const int accent = 0x7f060005;
			public const int color_text_white = 0x7f060006;
			public const int indigo = 0x7f060007;
			public const int theme_primary = 0x7f060008;
		}

		public partial class Dimension
		{
			public const int drawable_text_large_height = 0x7f070000;
			public const int drawable_text_large_width = 0x7f070001;
			public const int product_cell_icon_height = 0x7f070002;
			public const int product_cell_icon_width = 0x7f070003;
			public const int product_list_icon_height = 0x7f070004;
			public const int product_list_icon_width = 0x7f070005;
		}

		public partial class Id
		{
			public const int AboutButton = 0x7f080000;
			public const int Author = 0x7f080001;
			public const int BuyButton = 0x7f080002;
			public const int CheckMark = 0x7f080003;
			public const int Cover = 0x7f080004;
			public const int Done = 0x7f080005;
			public const int EmailUsButton = 0x7f080006;
			public const int EulaButton = 0x7f080007;
			public const int FollowFacebookButton = 0x7f080008;
			public const int FollowTwitterButton = 0x7f080009;
			public const int Image = 0x7f08000a;
			public const int NextArrow = 0x7f08000b;
			public const int PrivacyButton = 0x7f08000c;
			public const int ProgressBar = 0x7f08000d;
			public const int Publisher = 0x7f08000e;
			public const int RecyclerView = 0x7f08000f;
			public const int Title = 0x7f080010;
			public const int VersionInfo = 0x7f080011;
			public const int VisitSiteButton = 0x7f080012;
			public const int WebView = 0x7f080013;
			public const int action_share_result = 0x7f080014;
			public const int arrowView = 0x7f080015;
			public const int btnStartQuiz = 0x7f080016;
			public const int btn_cancel = 0x7f080017;
			public const int btn_ok = 0x7f080018;
			public const int cell_arrow = 0x7f080019;
			public const int cell_author = 0x7f08001a;
			public const int cell_publisher = 0x7f08001b;
			public const int cell_thumb = 0x7f08001c;
			public const int cell_title = 0x7f08001d;
			public const int deleteButton = 0x7f08001e;
			public const int delete_button = 0x7f08001f;
			public const int divider = 0x7f080020;
			public const int download_button = 0x7f080021;
			public const int drawer_layout = 0x7f080022;
			public const int drawer_listview = 0x7f080023;
			public const int drawer_menu_listview = 0x7f080024;
			public const int drawer_progress = 0x7f080025;
			public const int drawer_submenu_icon = 0x7f080026;
			public const int drawer_submenu_title = 0x7f080027;
			public const int edit_num_questions = 0x7f080028;
			public const int edit_timeout = 0x7f080029;
			public const int eol_message = 0x7f08002a;
			public const int fragment_container = 0x7f08002b;
			public const int image_view_indicator = 0x7f08002c;
			public const int indexerView = 0x7f08002d;
			public const int indicator = 0x7f08002e;
			public const int layout_score_board = 0x7f08002f;
			public const int list_view = 0x7f080030;
			public const int loading_progress = 0x7f080031;
			public const int main_progress = 0x7f080032;
			public const int nextButton = 0x7f080033;
			public const int nextButtonLabel = 0x7f080034;
			public const int pager = 0x7f080035;
			public const int passageView = 0x7f080036;
			public const int percentText = 0x7f080037;
			public const int progressBar = 0x7f080038;
			public const int progress_bar = 0x7f080039;
			public const int progressbar_view = 0x7f08003a;
			public const int qualification_fragment = 0x7f08003b;
			public const int quizFieldList = 0x7f08003c;
			public const int radio_explanation = 0x7f08003d;
			public const int radio_explanation_always = 0x7f08003e;
			public const int radio_explanation_never = 0x7f08003f;
			public const int radio_explanation_wrong = 0x7f080040;
			public const int recyclerView = 0x7f080041;
			public const int scoreText = 0x7f080042;
			public const int scoreView = 0x7f080043;
			public const int subtitleView = 0x7f080044;
			public const int swipe_view_pager = 0x7f080045;
			public const int switch_sound = 0x7f080046;
			public const int switch_timer = 0x7f080047;
			public const int switch_vibration = 0x7f080048;
			public const int tabs = 0x7f080049;
			public const int textView = 0x7f08004a;
			public const int text_view_feedback = 0x7f08004b;
			public const int text_view_indicator = 0x7f08004c;
			public const int text_view_percentage = 0x7f08004d;
			public const int text_view_statistics = 0x7f08004e;
			public const int text_view_sub_title = 0x7f08004f;
			public const int text_view_title = 0x7f080050;
			public const int thumbView = 0x7f080051;
			public const int timerContainer = 0x7f080052;
			public const int titleText = 0x7f080053;
			public const int titleView = 0x7f080054;
			public const int toolbar = 0x7f080055;
			public const int undoButton = 0x7f080056;
			public const int undo_button = 0x7f080057;
			public const int valueText = 0x7f080058;
		}

		public partial class Menu
		{
			public const int menu_activity_result = 0x7f090000;
		}

		public partial class Plurals
		{
			public const int lbl_days_ago = 0x7f0a0000;
			public const int lbl_hours_ago = 0x7f0a0001;
			public const int lbl_minutes_ago = 0x7f0a0002;
			public const int lbl_months_ago = 0x7f0a0003;
			public const int lbl_seconds_ago = 0x7f0a0004;
			public const int lbl_weeks_ago = 0x7f0a0005;
			public const int lbl_years_ago = 0x7f0a0006;
		}

		public partial class String
		{
			public const int Error_DataLoad_Auth = 0x7f0b0000;
			public const int Error_DataLoad_Network = 0x7f0b0001;
			public const int Error_DataLoad_Other = 0x7f0b0002;
			public const int LblMarkAsLearned = 0x7f0b0003;
			public const int LblNumQuestionsFormat2 = 0x7f0b0004;
			public const int Login_Error_InvalidEmail = 0x7f0b0005;
			public const int Login_Error_Other = 0x7f0b0006;
			public const int Progress_Title_Average = 0x7f0b0007;
			public const int Progress_Title_Best = 0x7f0b0008;
			public const int Progress_Title_Percentage_Learned = 0x7f0b0009;
			public const int Progress_Title_Skip = 0x7f0b000a;
			public const int Progress_Title_Worst = 0x7f0b000b;
			public const int QuizResults_Button_Finish = 0x7f0b000c;
			public const int QuizResults_Button_Next = 0x7f0b000d;
			public const int QuizResults_Button_Skip = 0x7f0b000e;
			public const int QuizResults_Instructions_Title = 0x7f0b000f;
			public const int QuizResults_Link_Passage = 0x7f0b0010;
			public const int about_foot = 0x7f0b0011;
			public const int action_share = 0x7f0b0012;
			public const int app_name = 0x7f0b0013;
			public const int button_free = 0x7f0b0014;
			public const int drawer_close = 0x7f0b0015;
			public const int drawer_open = 0x7f0b0016;
			public const int error_title = 0x7f0b0017;
			public const int eula = 0x7f0b0018;
			public const int examiners_title = 0x7f0b0019;
			public const int explore_product_author_unknown = 0x7f0b001a;
			public const int explore_product_publisher_unknown = 0x7f0b001b;
			public const int explore_topic_related_quiz_message = 0x7f0b001c;
			public const int explore_topic_related_quiz_resume = 0x7f0b001d;
			public const int explore_topic_related_quiz_start_new = 0x7f0b001e;
			public const int explore_topic_related_quiz_title = 0x7f0b001f;
			public const int explore_topic_topic_no_questions_message = 0x7f0b0020;
			public const int explore_topic_topic_no_questions_title = 0x7f0b0021;
			public const int free = 0x7f0b0022;
			public const int info_title = 0x7f0b0023;
			public const int insights_api_key = 0x7f0b0024;
			public const int lbl_about = 0x7f0b0025;
			public const int lbl_above_your_usual = 0x7f0b0026;
			public const int lbl_below_your_usual = 0x7f0b0027;
			public const int lbl_delete = 0x7f0b0028;
			public const int lbl_email_us = 0x7f0b0029;
			public const int lbl_equal_to_your_usual = 0x7f0b002a;
			public const int lbl_explanation_always = 0x7f0b002b;
			public const int lbl_explanation_never = 0x7f0b002c;
			public const int lbl_explanation_wrong = 0x7f0b002d;
			public const int lbl_follow_facebook = 0x7f0b002e;
			public const int lbl_follow_twitter = 0x7f0b002f;
			public const int lbl_information = 0x7f0b0030;
			public const int lbl_mark_as_unlearned = 0x7f0b0031;
			public const int lbl_more = 0x7f0b0032;
			public const int lbl_no_quizzes_yet = 0x7f0b0033;
			public const int lbl_now = 0x7f0b0034;
			public const int lbl_num_questions = 0x7f0b0035;
			public const int lbl_progress = 0x7f0b0036;
			public const int lbl_quiz_history = 0x7f0b0037;
			public const int lbl_quiz_result = 0x7f0b0038;
			public const int lbl_quiz_score_between_50and75 = 0x7f0b0039;
			public const int lbl_quiz_score_less_than_50 = 0x7f0b003a;
			public const int lbl_quiz_score_more_than_75 = 0x7f0b003b;
			public const int lbl_review_errors = 0x7f0b003c;
			public const int lbl_share_message = 0x7f0b003d;
			public const int lbl_share_with = 0x7f0b003e;
			public const int lbl_show_explanation = 0x7f0b003f;
			public const int lbl_skip_rate = 0x7f0b0040;
			public const int lbl_sound = 0x7f0b0041;
			public const int lbl_start_quiz = 0x7f0b0042;
			public const int lbl_time_taken = 0x7f0b0043;
			public const int lbl_timeout_seconds = 0x7f0b0044;
			public const int lbl_timer = 0x7f0b0045;
			public const int lbl_topics = 0x7f0b0046;
			public const int lbl_undo = 0x7f0b0047;
			public const int lbl_vibration = 0x7f0b0048;
			public const int lbl_visit_site = 0x7f0b0049;
			public const int lbl_your_performance = 0x7f0b004a;
			public const int library = 0x7f0b004b;
			public const int loading_author = 0x7f0b004c;
			public const int loading_publisher = 0x7f0b004d;
			public const int migration_login_failed = 0x7f0b004e;
			public const int num_questions_format = 0x7f0b004f;
			public const int privacy_policy = 0x7f0b0050;
			public const int products_title = 0x7f0b0051;
			public const int profile_done = 0x7f0b0052;
			public const int quiz_settings = 0x7f0b0053;
			public const int quiz_topic_progress_completion = 0x7f0b0054;
			public const int quiz_topic_update = 0x7f0b0055;
			public const int title_qualification_list = 0x7f0b0056;
			public const int toolbar_title_info = 0x7f0b0057;
			public const int user_tools = 0x7f0b0058;
		}
	}
}
