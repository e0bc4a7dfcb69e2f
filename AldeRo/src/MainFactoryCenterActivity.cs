/*
 * Shows one factory's material-type page in a WebView, in one of two modes picked by the first
 * comma field of the "cuiMainFactoryCenterValue" extra. Mode "0" views an agent's material types
 * on page a; mode "1" edits the types the user maintains for a factory on page b. The page calls
 * the "cui" bridge methods. Most of them check the stored user name against the phone pattern,
 * call the user-agent, chat or material services on the UI thread, and answer through show…
 * functions with a '?'-joined payload quoted by JsStringLiteral. A failed name check clears the
 * user info and opens the login screen. The toolbar button and the Back key share one exit scheme:
 * an enlarged image is hidden first, mode "1" asks for a second press within two seconds, and
 * DoFinish sets an Ok result and closes the screen.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AldeRo.CuiClass;
using Java.Interop;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainFactoryCenterActivity : AppCompatActivity, View.IOnClickListener
    {
        private WebView wvMainFactoryCenter;
        private string cuiMainFactoryCenterMsg = "";

        /// <summary>
        /// Mode taken from field 0 of the intent value. OnCreate, OnClick and OnKeyDown all branch
        /// on it.
        /// </summary>
        private string cuiMainFactoryCenterType = "0";
        /// <summary>
        /// Field 1 of the intent value in mode "1". It is sent back to page b at the front of its
        /// payload.
        /// </summary>
        private string cuiMainFactoryCenterIsOldTips = "";
        /// <summary>
        /// Field 2 of the intent value in both modes. In mode "1" it is also the toolbar title.
        /// </summary>
        private string cuiMainFactoryCenterFactoryName = "";
        /// <summary>
        /// This field and the agent fields below are filled from fields 1 and 3–6 in mode "0" and
        /// keep their defaults in mode "1".
        /// </summary>
        private string cuiMainFactoryCenterAgentUserName = "";
        private string cuiMainFactoryCenterAgentCallPhone = "";
        private string cuiMainFactoryCenterAgentAvatar = "";
        private string cuiMainFactoryCenterAgentNickName = "";
        private string cuiMainFactoryCenterAgentControlTime = "";
        private string cuiMainFactoryCenterIsSuper = "0";
        /// <summary>
        /// Set by cuiMainFactoryCenterALoadHtml: "0" only when the chat service answers "0", and
        /// "1" in every other case.
        /// </summary>
        private string isLikeUser = "1";
        /// <summary>
        /// Field 8 of the intent value in mode "0", passed through unchanged to page a.
        /// </summary>
        private string cuiMainFactoryCenterIsAccount = "0";
        /// <summary>
        /// Static, so every instance shares it. The page sets it through cuiCheckBigImg, and both
        /// back paths treat "1" as an enlarged image to hide before leaving.
        /// </summary>
        public static string bigImg = "0";

        readonly SystemSet systemSet = new SystemSet();
        readonly CuiWebView cuiWebView = new CuiWebView();

        /// <summary>
        /// Time of the last back press that showed the exit prompt in mode "1". It stays null until
        /// the first such press.
        /// </summary>
        private DateTime? lastBackKeyDownTime;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);

            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Create your application here
            SetContentView(Resource.Layout.activity_mainfactorycenter);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.tool_bar);
            // The toolbar's own title and subtitle are blanked; the visible title is written to
            // the separate toolbarTitle TextView further down.
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // This activity implements View.IOnClickListener, so tapping the toolbar's navigation
            // icon calls OnClick below.
            toolbar.SetNavigationOnClickListener(this);

            var intentGetValue = Intent.GetStringExtra("cuiMainFactoryCenterValue");
            // Type "0" needs nine comma fields (indices 0–8) and any other type needs at least
            // three; fewer fields throw IndexOutOfRangeException here. For example,
            // "0,u,f,a,n,p,t,0,1" gives user u, factory f, avatar a, nickname n, phone p, time t,
            // super "0" and account "1".
            cuiMainFactoryCenterType = intentGetValue.Split(',')[0];
            if (cuiMainFactoryCenterType == "0")
            {
                cuiMainFactoryCenterAgentUserName = intentGetValue.Split(',')[1];
                cuiMainFactoryCenterFactoryName = intentGetValue.Split(',')[2];
                cuiMainFactoryCenterAgentAvatar = intentGetValue.Split(',')[3];
                cuiMainFactoryCenterAgentNickName = intentGetValue.Split(',')[4];
                cuiMainFactoryCenterAgentCallPhone = intentGetValue.Split(',')[5];
                cuiMainFactoryCenterAgentControlTime = intentGetValue.Split(',')[6];
                cuiMainFactoryCenterIsSuper = intentGetValue.Split(',')[7];
                cuiMainFactoryCenterIsAccount = intentGetValue.Split(',')[8];
            }
            else
            {
                cuiMainFactoryCenterIsOldTips = intentGetValue.Split(',')[1];
                cuiMainFactoryCenterFactoryName = intentGetValue.Split(',')[2];
            }
            var tvTitle = "";

            wvMainFactoryCenter = FindViewById<WebView>(Resource.Id.wvMainFactoryCenter);
            var cuiWebassetName = "";
            // Mode "0" gets a fixed title and page a. Mode "1" is titled with the factory name and
            // loads page b.
            if (cuiMainFactoryCenterType == "0")
            {
                tvTitle = "所有料型";
                cuiWebassetName = "file:///android_asset/mainfactorycentera.html";
            }
            else if (cuiMainFactoryCenterType == "1")
            {
                tvTitle = cuiMainFactoryCenterFactoryName;
                cuiWebassetName = "file:///android_asset/mainfactorycenterb.html";
            }
            else
            {
                DoFinish();
            }

            cuiWebView.SetWebView(this, wvMainFactoryCenter, cuiWebassetName);
            // Registers this activity as "cui", so the page can call every
            // [Export][JavascriptInterface] method in this class.
            wvMainFactoryCenter.AddJavascriptInterface(this, "cui");

            var intent = FindViewById<TextView>(Resource.Id.toolbarTitle);
            // Shows the title chosen above in the toolbar's TextView.
            intent.Text = tvTitle;

            CuiActivityLoad();
        }

        /// <summary>
        /// 页面载入
        /// </summary>
        private void CuiActivityLoad()
        {
        }

        [Export]
        [JavascriptInterface]
        public void cuiMainFactoryCenterALoadHtml()
        {
            RunOnUiThread(() =>
            {
                var cuiSetting = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiUserName = cuiSetting.GetString("cuiUserName", "");
                // The regex accepts only an eleven-character name that starts with 1 and ends in
                // nine digits. A blank name or any other form clears the login through
                // ToLoginActivity.
                if (!string.IsNullOrWhiteSpace(cuiUserName) && System.Text.RegularExpressions.Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    var jsonChat = new WeiChat.CuiChat();
                    string[] paraArrChat = { cuiUserName, cuiMainFactoryCenterAgentUserName, cuiMainFactoryCenterFactoryName };
                    // This call and the details call below both run inside RunOnUiThread, so the
                    // UI thread is held until they return.
                    string callBackJsonUser = jsonChat.SelectLikeUser(paraArrChat);
                    if (!string.IsNullOrWhiteSpace(callBackJsonUser))
                    {
                        if (callBackJsonUser == "0")
                        {
                            isLikeUser = "0";
                        }
                        else if (callBackJsonUser == "1")
                        {
                            isLikeUser = "1";
                        }
                        else
                        {
                            isLikeUser = "1";
                        }
                    }
                    else
                    {
                        isLikeUser = "1";
                    }

                    string cuiIsAccount = cuiSetting.GetString("cuiIsAccount", "");
                    // Only account levels "2", "3" and "4" receive the material-type details.
                    // Every other level gets the fixed non-member text in the last field.
                    if (cuiIsAccount == "2" || cuiIsAccount == "3" || cuiIsAccount == "4")
                    {
                        var jsonBll = new WeiUserAgent.CuiUserAgent();
                        string[] paraArr = { cuiUserName, cuiMainFactoryCenterAgentUserName, cuiMainFactoryCenterFactoryName };
                        string agentKindShow = jsonBll.GetSupplierAgentKind(paraArr);
                        if (!string.IsNullOrWhiteSpace(agentKindShow))
                        {
                            if (agentKindShow != "cuinothing" && agentKindShow != "cuivalueerror" && agentKindShow != "cuierror")
                            {
                                // Eleven '?'-separated fields, in this order: user, agent user,
                                // avatar, phone, nickname, control time, super flag, factory,
                                // isLikeUser, account flag, then the kinds or a fallback text. The
                                // phone comes before the nickname here, unlike in the intent
                                // value.
                                wvMainFactoryCenter.EvaluateJavascript("showMainFactoryCenterAMsg(" + JsStringLiteral(cuiUserName + "?" + cuiMainFactoryCenterAgentUserName + "?" + cuiMainFactoryCenterAgentAvatar + "?" + cuiMainFactoryCenterAgentCallPhone + "?" + cuiMainFactoryCenterAgentNickName + "?" + cuiMainFactoryCenterAgentControlTime + "?" + cuiMainFactoryCenterIsSuper + "?" + cuiMainFactoryCenterFactoryName + "?" + isLikeUser + "?" + cuiMainFactoryCenterIsAccount + "?" + agentKindShow) + ")", null);
                            }
                            else
                            {
                                // A sentinel reply, like a blank one below, is replaced by the
                                // fixed no-details text, so the page still receives all eleven
                                // fields.
                                agentKindShow = "暂无料型明细";
                                wvMainFactoryCenter.EvaluateJavascript("showMainFactoryCenterAMsg(" + JsStringLiteral(cuiUserName + "?" + cuiMainFactoryCenterAgentUserName + "?" + cuiMainFactoryCenterAgentAvatar + "?" + cuiMainFactoryCenterAgentCallPhone + "?" + cuiMainFactoryCenterAgentNickName + "?" + cuiMainFactoryCenterAgentControlTime + "?" + cuiMainFactoryCenterIsSuper + "?" + cuiMainFactoryCenterFactoryName + "?" + isLikeUser + "?" + cuiMainFactoryCenterIsAccount + "?" + agentKindShow) + ")", null);
                            }
                        }
                        else
                        {
                            wvMainFactoryCenter.EvaluateJavascript("showMainFactoryCenterAMsg(" + JsStringLiteral(cuiUserName + "?" + cuiMainFactoryCenterAgentUserName + "?" + cuiMainFactoryCenterAgentAvatar + "?" + cuiMainFactoryCenterAgentCallPhone + "?" + cuiMainFactoryCenterAgentNickName + "?" + cuiMainFactoryCenterAgentControlTime + "?" + cuiMainFactoryCenterIsSuper + "?" + cuiMainFactoryCenterFactoryName + "?" + isLikeUser + "?" + cuiMainFactoryCenterIsAccount + "?" + "暂无料型明细") + ")", null);
                        }
                    }
                    else
                    {
                        wvMainFactoryCenter.EvaluateJavascript("showMainFactoryCenterAMsg(" + JsStringLiteral(cuiUserName + "?" + cuiMainFactoryCenterAgentUserName + "?" + cuiMainFactoryCenterAgentAvatar + "?" + cuiMainFactoryCenterAgentCallPhone + "?" + cuiMainFactoryCenterAgentNickName + "?" + cuiMainFactoryCenterAgentControlTime + "?" + cuiMainFactoryCenterIsSuper + "?" + cuiMainFactoryCenterFactoryName + "?" + isLikeUser + "?" + cuiMainFactoryCenterIsAccount + "?非会员不可见") + ")", null);
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }


        /// <summary>
        /// 我想入群
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiOpenVip()
        {
            RunOnUiThread(() =>
            {
                //下面可以写那些要打开的Activity，自己定义的Class
                var intent = new Intent(this, typeof(OpenVipActivity));
                // Opened with StartActivity, so no result is expected back.
                StartActivity(intent);
                //界面切换动画效果（淡入淡出）
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }


        /// <summary>
        /// 我也想入群
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiLikeMe()
        {
            RunOnUiThread(() =>
            {
                var cuiSetting = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiUserName = cuiSetting.GetString("cuiUserName", "");

                // The stored name goes to DoLikeUser as read, without the phone-pattern check the
                // loaders use.
                var jsonChat = new WeiChat.CuiChat();
                string[] paraArrChat = { cuiUserName, cuiMainFactoryCenterAgentUserName, cuiMainFactoryCenterFactoryName };
                string callBackJsonUser = jsonChat.DoLikeUser(paraArrChat);
                // Only the exact reply "cuiok" counts as success, and then showNowFans is
                // evaluated in the page. Any other reply, including a blank one, shows a retry
                // toast.
                if (!string.IsNullOrWhiteSpace(callBackJsonUser) && callBackJsonUser == "cuiok")
                {
                    Toast.MakeText(ApplicationContext, "已关注入群！\r\n可与此用户对该钢厂的信息聊天...", ToastLength.Short).Show();
                    wvMainFactoryCenter.EvaluateJavascript("showNowFans()", null);
                }
                else
                {
                    Toast.MakeText(ApplicationContext, "操作失败，请重试...", ToastLength.Short).Show();
                }
            });
        }


        [Export]
        [JavascriptInterface]
        public void cuiGetSupplierMaterial(string materialType, string agentKindGuid)
        {
            RunOnUiThread(() =>
            {
                var cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                if (!string.IsNullOrWhiteSpace(cuiUserName) && System.Text.RegularExpressions.Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {

                    var jsonBll = new WeiUserAgent.CuiUserAgent();
                    string[] paraArr = { cuiUserName, materialType, cuiMainFactoryCenterAgentUserName, cuiMainFactoryCenterFactoryName, agentKindGuid };
                    // The service is called once with five values before the branch; materialType
                    // only decides which page function receives the reply.
                    string agentKindShow = jsonBll.GetSupplierCuiMaterial(paraArr);
                    // "0" goes to showSupplierMaterialMsg. Any other value, null included, goes to
                    // showSupplierMaterialNoMsg. Each has agentKindGuid in front and its own
                    // fallback text for a blank or sentinel reply.
                    if (materialType == "0")
                    {
                        #region 可选料型信息
                        if (!string.IsNullOrWhiteSpace(agentKindShow))
                        {
                            if (agentKindShow != "cuinothing" && agentKindShow != "cuivalueerror" && agentKindShow != "cuierror")
                            {
                                // For example, agentKindGuid "k1" and reply "r" are sent as
                                // 'k1?r'.
                                wvMainFactoryCenter.EvaluateJavascript("showSupplierMaterialMsg(" + JsStringLiteral(agentKindGuid + "?" + agentKindShow) + ")", null);
                            }
                            else
                            {
                                agentKindShow = "暂无可行料型信息";
                                wvMainFactoryCenter.EvaluateJavascript("showSupplierMaterialMsg(" + JsStringLiteral(agentKindGuid + "?" + agentKindShow) + ")", null);
                            }
                        }
                        else
                        {
                            agentKindShow = "暂无可行料型信息";
                            wvMainFactoryCenter.EvaluateJavascript("showSupplierMaterialMsg(" + JsStringLiteral(agentKindGuid + "?" + agentKindShow) + ")", null);
                        }
                        #endregion
                    }
                    else
                    {
                        #region 不可选料型信息
                        if (!string.IsNullOrWhiteSpace(agentKindShow))
                        {
                            if (agentKindShow != "cuinothing" && agentKindShow != "cuivalueerror" && agentKindShow != "cuierror")
                            {
                                wvMainFactoryCenter.EvaluateJavascript("showSupplierMaterialNoMsg(" + JsStringLiteral(agentKindGuid + "?" + agentKindShow) + ")", null);
                            }
                            else
                            {
                                agentKindShow = "暂无不可行料型信息";
                                wvMainFactoryCenter.EvaluateJavascript("showSupplierMaterialNoMsg(" + JsStringLiteral(agentKindGuid + "?" + agentKindShow) + ")", null);
                            }
                        }
                        else
                        {
                            agentKindShow = "暂无不可行料型信息";
                            wvMainFactoryCenter.EvaluateJavascript("showSupplierMaterialNoMsg(" + JsStringLiteral(agentKindGuid + "?" + agentKindShow) + ")", null);
                        }
                        #endregion
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiUpdateMaterialLike(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Whitespace is stripped only for the service call; the page is sent the original
                // returnMsg.
                string finalValue = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // If nothing is left after stripping, no call is made. A reply other than "cuiok"
                // also ends without any page update or toast.
                if (finalValue != "")
                {
                    var jsonGang = new WeiMaterial.CuiMaterial();
                    string[] paraArrGang = { finalValue };
                    string callBackJsonAgent = jsonGang.UpdateMaterialLike(paraArrGang);
                    if (callBackJsonAgent == "cuiok")
                    {
                        wvMainFactoryCenter.EvaluateJavascript("showMaterialLikeMsg(" + JsStringLiteral(returnMsg) + ")", null);
                    }
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiMainFactoryCenterBLoadHtml()
        {
            RunOnUiThread(() =>
            {
                var cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                if (!string.IsNullOrWhiteSpace(cuiUserName) && System.Text.RegularExpressions.Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    var jsonBll = new WeiUserAgent.CuiUserAgent();
                    string[] paraArr = { cuiUserName, cuiMainFactoryCenterFactoryName };
                    string agentKindShow = jsonBll.GetFactoryCenterB(paraArr);
                    if (!string.IsNullOrWhiteSpace(agentKindShow))
                    {
                        if (agentKindShow != "cuinothing" && agentKindShow != "cuivalueerror" && agentKindShow != "cuierror")
                        {
                            // The payload is the old-tips flag, the factory name and the data,
                            // joined by '?', as in 'o?f?d'. Blank and sentinel replies are
                            // replaced by the fixed no-maintained-types text.
                            wvMainFactoryCenter.EvaluateJavascript("showMainFactoryCenterBMsg(" + JsStringLiteral(cuiMainFactoryCenterIsOldTips + "?" + cuiMainFactoryCenterFactoryName + "?" + agentKindShow) + ")", null);
                        }
                        else
                        {
                            agentKindShow = "暂无维护料型";
                            wvMainFactoryCenter.EvaluateJavascript("showMainFactoryCenterBMsg(" + JsStringLiteral(cuiMainFactoryCenterIsOldTips + "?" + cuiMainFactoryCenterFactoryName + "?" + agentKindShow) + ")", null);
                        }
                    }
                    else
                    {
                        agentKindShow = "暂无维护料型";
                        wvMainFactoryCenter.EvaluateJavascript("showMainFactoryCenterBMsg(" + JsStringLiteral(cuiMainFactoryCenterIsOldTips + "?" + cuiMainFactoryCenterFactoryName + "?" + agentKindShow) + ")", null);
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiDelAgentKindList(string guid, string factoryName)
        {
            RunOnUiThread(() =>
            {
                var cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                if (!string.IsNullOrWhiteSpace(cuiUserName) && System.Text.RegularExpressions.Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    var jsonBll = new WeiUserAgent.CuiUserAgent();
                    string[] paraArr = { cuiUserName, guid, factoryName };
                    // The reply is discarded, and nothing is evaluated in the page afterwards.
                    jsonBll.DelFactoryCenterBList(paraArr);
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiMainFactoryCenterB(string doType, string guid, string factoryName, string changeTime, string agentKind)
        {
            RunOnUiThread(() =>
            {
                // Any exception inside is caught and shown as the check-the-time toast, for
                // example an unparsable date or a record with fewer than eight comma fields.
                try
                {
                    // A blank agentKind means no material types were added. The user is told by
                    // toast and nothing is sent to the service.
                    if (!string.IsNullOrWhiteSpace(agentKind))
                    {
                        var cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                        // The year, month and day markers become '-', '-' and a space before
                        // parsing, so "Y年M月D日" is read as "Y-M-D ". The parsed value is then
                        // written back with the current culture's default format.
                        changeTime = Convert.ToDateTime(changeTime.Replace('年', '-').Replace('月', '-').Replace('日', ' ')).ToString();
                        // agentKind holds '#'-separated records of comma fields, and field 7 of
                        // each record is a status.
                        int xLength = agentKind.Split('#').Length;
                        int cuiGrowValue = 0;
                        string cuiGrow = "0";
                        // Each status "1" adds one and each "2" subtracts one; other values leave
                        // the sum unchanged. Statuses 1, 1, 2 give +1 and cuiGrow "1"; statuses 1,
                        // 2 give 0 and "0"; a single 2 gives "2".
                        for (int e = 0; e < xLength; e++)
                        {
                            string cuiGrowStatus = agentKind.Split('#')[e].Split(',')[7];
                            if (cuiGrowStatus == "1")
                            {
                                cuiGrowValue = cuiGrowValue + 1;
                            }
                            else if (cuiGrowStatus == "2")
                            {
                                cuiGrowValue = cuiGrowValue - 1;
                            }
                        }

                        if (cuiGrowValue > 0)
                        {
                            cuiGrow = "1";
                        }
                        else if (cuiGrowValue < 0)
                        {
                            cuiGrow = "2";
                        }
                        else
                        {
                            cuiGrow = "0";
                        }


                        // The name is checked only after the date and the statuses are parsed, so
                        // a bad date shows its toast even when no valid user is stored.
                        if (!string.IsNullOrWhiteSpace(cuiUserName) && System.Text.RegularExpressions.Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                        {
                            var jsonBll = new WeiUserAgent.CuiUserAgent();
                            string[] paraArr = { cuiUserName, factoryName, changeTime, agentKind, doType, cuiGrow };
                            string callBackJson = jsonBll.DoFactoryCenterB(paraArr);
                            // A "cuiok" reply ends with DoFinish, which also returns an Ok result
                            // to the caller. Any other reply keeps the screen open for a retry.
                            if (callBackJson == "cuiok")
                            {
                                Toast.MakeText(ApplicationContext, "发布成功，您可发布该钢厂物料的料型信息", ToastLength.Short).Show();
                                DoFinish();
                            }
                            else
                            {
                                Toast.MakeText(ApplicationContext, "发布失败，请重试", ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            //重新登录
                            ToLoginActivity();
                        }
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "请添加新的物料类型后再进行完善", ToastLength.Short).Show();
                    }

                }
                catch
                {
                    Toast.MakeText(ApplicationContext, "请检查价格变动时间是否有选错后重试...", ToastLength.Short).Show();
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Same stripping as the material-like call: spaces, CR, LF and tabs are removed
                // before the text is shown.
                string finalValue = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, finalValue, ToastLength.Short).Show();
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiToMainMyPage(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                //下面可以写那些要打开的Activity，自己定义的Class
                var intent = new Intent(this, typeof(MainMyPageActivity));
                // The phone number is passed unchanged as the only extra.
                intent.PutExtra("cuiMainMyPageValue", phoneNum);
                StartActivity(intent);
                //界面切换动画效果（淡入淡出）
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }

        private void ToLoginActivity()
        {
            // Clears the stored user info through SystemSet, opens the login screen, then closes
            // this one with DoFinish, so an Ok result is still set on the way out.
            systemSet.ClearUserInfo(this);

            //系统提示重登陆
            var intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            //界面切换动画效果（淡入淡出）
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        [Export]
        [JavascriptInterface]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            // Only sets the result and does not finish. When DoFinish calls it on the UI thread,
            // RunOnUiThread runs the action at once, so the result is already set before Finish.
            RunOnUiThread(() =>
            {
                var intent = new Intent();
                // Stored under the key "cuiMainFactoryMineValue"; DoFinish always passes
                // "mainfactorymine".
                intent.PutExtra("cuiMainFactoryMineValue", returnMsg);
                SetResult(Result.Ok, intent);
            });
        }

        //左上角的图片，点击返回上一页
        public void OnClick(View v)
        {
            //返回按钮
            if (cuiMainFactoryCenterType == "0")
            {
                // In mode "0" a press first closes an enlarged image. A press with no image shown
                // closes the screen.
                if (bigImg == "1")
                {
                    wvMainFactoryCenter.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                }
                else
                {
                    DoFinish();
                }
            }
            else
            {
                //判断上次返回时间是否为null或者当前时间与上次时间相差大于2000毫秒，如果满足以上条件则提示再按一次退出
                if (!lastBackKeyDownTime.HasValue || ((DateTime.Now - lastBackKeyDownTime.Value) > new TimeSpan(0, 0, 2)))
                {
                    // A first press, or one more than two seconds after the last prompt, only
                    // shows the prompt and records the time. Presses at 0 s and 1.5 s close the
                    // screen; presses at 0 s and 3 s show the prompt twice.
                    Toast.MakeText(ApplicationContext, "请点击“完善按钮”进行保存，如需退出料型维护请再按一次", ToastLength.Long).Show();
                    //记录本次返回的时间
                    lastBackKeyDownTime = DateTime.Now;
                }
                else
                {
                    // Inside the two-second window, an enlarged image is still hidden first and
                    // the screen stays open. The stored time is not reset here.
                    if (bigImg == "1")
                    {
                        wvMainFactoryCenter.EvaluateJavascript("showHiddenBigImg()", null);
                        bigImg = "0";
                    }
                    else
                    {
                        DoFinish();
                    }
                }
            }
        }

        [Export]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only a Back key-down is intercepted; every other key goes to the base handler.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                //返回按钮
                if (cuiMainFactoryCenterType == "0")
                {
                    if (bigImg == "1")
                    {
                        wvMainFactoryCenter.EvaluateJavascript("showHiddenBigImg()", null);
                        bigImg = "0";
                        // Returning true consumes the press, so the base handler does not also act
                        // on Back.
                        return true;
                    }
                    else
                    {
                        // After DoFinish in mode "0", control falls through to the base handler at
                        // the end of the method.
                        DoFinish();
                    }
                }
                else
                {
                    //判断上次返回时间是否为null或者当前时间与上次时间相差大于2000毫秒，如果满足以上条件则提示再按一次退出
                    if (!lastBackKeyDownTime.HasValue || ((DateTime.Now - lastBackKeyDownTime.Value) > new TimeSpan(0, 0, 2)))
                    {
                        Toast.MakeText(ApplicationContext, "请点击“完善按钮”进行保存，如需退出料型维护请再按一次", ToastLength.Long).Show();
                        //记录本次返回的时间
                        lastBackKeyDownTime = DateTime.Now;
                    }
                    else
                    {
                        if (bigImg == "1")
                        {
                            wvMainFactoryCenter.EvaluateJavascript("showHiddenBigImg()", null);
                            bigImg = "0";
                            return true;
                        }
                        else
                        {
                            DoFinish();
                        }
                    }
                    // Mode "1" always consumes Back, including the press that only shows the
                    // prompt, so the base handler never sees it.
                    return true;
                }
            }
            return base.OnKeyDown(keyCode, e);
        }

        private void DoFinish()
        {
            // Sets the Ok result first, then finishes, plays the fade animation and destroys the
            // WebView through SystemSet. The close paths in this class, ToLoginActivity and a
            // successful publish included, all end here.
            cuiReturnWithDoThing("mainfactorymine");
            //退出当前界面
            Finish();
            //界面切换动画效果（淡入淡出）
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);

            systemSet.DestroyWebView(wvMainFactoryCenter);
        }

        private static string JsStringLiteral(string value)
        {
            var sb = new System.Text.StringBuilder("'");
            foreach (char c in value ?? "")
            {
                if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c < 0x20 || c == '\u2028' || c == '\u2029')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.Append('\'').ToString();
        }
    }
}
