/*
 * Shows a share panel and posts either a link or a screenshot to a Kakao story through HTTP calls,
 * signing in by OAuth in an embedded web view when no token is held yet. KakaoShare fills the
 * panel and picks the share type, and the share button runs ShareUrl or ShareScreenShot and starts
 * a 30-second timeout. When not signed in, CanIShare opens the authorize page; the web view
 * callback set in Start catches the redirect carrying the code, StartLoginProcess trades it for a
 * token, stores the Authorization header and replays the share. The panel is shown and hidden by
 * setting its scale to one or zero, and OnClickCloseButton resets the preview, coroutines and
 * loading overlay.
 */
namespace DalneLio.Magnetism {
    using UnityEngine;
    using System.Collections;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;
    using LitJson;

    /// <summary>
    /// Guarantees a WebViewObject on the same GameObject, which Awake fetches into webview.
    /// </summary>
    [RequireComponent(typeof(WebViewObject))]
    public class KakaoSDKMgr : MonoBehaviour {

        // Inspecter variable
        #region inspecterVariable
        public RectTransform contentPanel;

        public Button closeBtn, shareBtn;
        public InputField titleInput, descriptionInput;

        public Image reviewImg;
        #endregion

        // 외부에 노출하는 변수
        #region otherUseVariable
        public enum SHARE_TYPE { LINK, SCREENSHOT };

        /// <summary>
        /// Assigned from Tags.appURL in Start and sent as both url and requested_url of a shared
        /// link.
        /// </summary>
        public static string ourSahreContentWeb_url;

        /// <summary>
        /// Becomes true only after the token exchange returns a non-empty access token; LoginOut
        /// and UnLinkApp set it back to false.
        /// </summary>
        public bool IsLogined{ get; set; }
        #endregion

        // private variable
        #region privateVariable
        public const string apiKey = "YOUR_KAKAO_APP_KEY";
        public const string callbackUrl = "http://203.0.113.10/oauth";
        public const string authorize_url = "https://kauth.kakao.com/oauth/authorize?";
        public const string authorizeErrorString = "error";
        public const string token_url = "https://kauth.kakao.com/oauth/token?";
        public const string logout_url = "https://kapi.kakao.com/v1/user/logout";
        public const string unLink_url = "https://kapi.kakao.com/v1/user/unlink";
        public const string userInfo_url = "https://kapi.kakao.com/v1/user/me?";
        public const string isStoyUser_url = "https://kapi.kakao.com/v1/api/story/isstoryuser";
        public const string shareNote_url = "https://kapi.kakao.com/v1/api/story/post/note";
        public const string shareLink_url = "https://kapi.kakao.com/v1/api/story/post/link";
        public const string uploadImg_url = "https://kapi.kakao.com/v1/api/story/upload/multi";
        public const string sharePhoto_url = "https://kapi.kakao.com/v1/api/story/post/photo";
        public const string ourShareContentImg_url = "https://dn-l1-story.kakaocdn.net/dn/blWhy3/hyiXZ15Xz3/qVxg3DtVFdMWlVtq7dNLUk/img_l.jpg?width=1024&height=500";
        /// <summary>
        /// Resources path of the default preview sprite, reloaded for a link share after
        /// OnClickCloseButton has cleared originSprite.
        /// </summary>
        const string OriginSpritePath = "Global/mrqimg";

        /// <summary>
        /// Seconds CoCheckRequestOutTime waits before treating a still-shown loading overlay as a
        /// failed request.
        /// </summary>
        const float shareOutTime = 30.0f;

        /// <summary>
        /// Set in Awake, so the instance that woke last is the one reached through it.
        /// </summary>
        public static KakaoSDKMgr Instance;

        public WebViewObject webview;

        /// <summary>
        /// Set true when the authorize page is loaded and false once the web view reports an error
        /// or a code.
        /// </summary>
        bool isLoaded;

        /// <summary>
        /// Run at most once, after the first successful sign-in, then cleared.
        /// </summary>
        Action actionAfterSuccessLogin;
        SHARE_TYPE shareType;
        /// <summary>
        /// Callback given to KakaoShare; a post gets true when the server reply is non-empty and
        /// false otherwise.
        /// </summary>
        Action<bool> shareResult;
        /// <summary>
        /// Screenshot made by CoSetScreenShotView; this component owns it and destroys it on close.
        /// </summary>
        Texture2D texture;

        Sprite originSprite;
        Coroutine outTimeCheck;

        /// <summary>
        /// Sent with every story API call; after sign-in it holds one entry, e.g. token_type
        /// "Bearer" and token "abc" give Authorization "Bearer abc".
        /// </summary>
        Dictionary<string, string> tokenAuthrizeHeader = new Dictionary<string, string>();
        /// <summary>
        /// Filled on the first EnableButtonAndIpnut call and reused afterwards.
        /// </summary>
        Selectable[] arrayOfInputAndButton;

        string access_token = string.Empty;
        string token_type, 
            id, 
            nickname, 
            profile_image;
        #endregion

        /// <summary>
        /// For LINK the panel is shown at once with the default preview; for SCREENSHOT the scale
        /// is set inside the coroutine, so the capture is taken before this call scales the panel
        /// up.
        /// </summary>
        public void KakaoShare(SHARE_TYPE tp, string title, string descr, Action<bool> result){
            shareType = tp;

            titleInput.text = title;
            descriptionInput.text = descr;

            shareResult = result;

            switch (tp) {
                case SHARE_TYPE.LINK:
                    // OnClickCloseButton nulls originSprite, so it must be loaded again before a
                    // later link share.
                    if( originSprite == null ){
                        originSprite = Resources.Load<Sprite>( OriginSpritePath );
                    }
                    if( reviewImg.sprite != originSprite ){
                        reviewImg.sprite = originSprite;
                    }   

                    transform.localScale = Vector3.one;
                    break;
                case SHARE_TYPE.SCREENSHOT:
                    StartCoroutine( CoSetScreenShotView() );
                    break;
            }

            EnableButtonAndIpnut(true);
        }

        /// <summary>
        /// Waits for the end of the frame because ReadPixels needs the frame fully rendered, then
        /// copies the whole screen, e.g. 1920x1080 gives a 1920x1080 RGB24 texture wrapped in a
        /// sprite pivoted at its bottom-left corner.
        /// </summary>
        IEnumerator CoSetScreenShotView(){
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            texture = new Texture2D( width, height, TextureFormat.RGB24, false );

            texture.ReadPixels( new Rect(0, 0, width, height), 0, 0 );
            // Apply uploads the read pixels so the sprite shows them.
            texture.Apply();
            Rect r = new Rect(0, 0, texture.width, texture.height);
            Sprite sp = Sprite.Create( texture, r, new Vector2(0, 0) );

            reviewImg.sprite = sp;

            transform.localScale = Vector3.one;
        }


        /// <summary>
        /// The timeout starts even when CanIShare diverted into sign-in; StartLoginProcess stops it
        /// before replaying this method.
        /// </summary>
        public void OnClickShareButton(){
            switch (shareType) {
                case SHARE_TYPE.LINK:   ShareUrl();  break;
                case SHARE_TYPE.SCREENSHOT: ShareScreenShot() ; break;
            }

            outTimeCheck = StartCoroutine( CoCheckRequestOutTime() );
        }

        /// <summary>
        /// A share that finishes reaches OnClickCloseButton, whose StopAllCoroutines ends this
        /// wait; only a request still pending after 30 seconds closes the panel and shows the error
        /// window, whose OK hides the loading overlay.
        /// </summary>
        IEnumerator CoCheckRequestOutTime(){
            yield return new WaitForSeconds( shareOutTime );

            if( LoadingWait.Instance.loadingState == LoadingWait.LOADING_STATE.Shown ){
                OnClickCloseButton();
                DisplayUtil.ShowOKWindow( "Shop/Error_ConnectFailed", ()=>{
                    LoadingWait.Instance.CompleteLoading();
                } );
            }
        }   

        public void OnClickCloseButton(){
            webview.SetVisibility(false);

            // Zero scale is the hidden state that Update and the share paths rely on.
            transform.localScale = Vector3.zero;

            // The screenshot texture and its sprite are created by this component and destroyed
            // here, so a new capture is needed per share.
            if( texture != null ){
                // Only a sprite built from the screenshot is destroyed here, never the default
                // preview sprite.
                if( reviewImg.sprite != originSprite ){
                    Destroy(reviewImg.sprite);
                }
                Destroy(texture);
                texture = null;
            }


            // Clearing originSprite forces the next link share to reload it from Resources.
            if( originSprite != null ){
                reviewImg.sprite = null;
                originSprite = null;
            }

            // Stops every coroutine started on this component, including the timeout, the capture
            // and any pending HTTP request coroutines.
            StopAllCoroutines();

            if( LoadingWait.Instance.loadingState == LoadingWait.LOADING_STATE.Shown ){
                LoadingWait.Instance.CompleteLoading();
            }
        }

        void Awake(){
            Instance = this;

            webview = gameObject.GetComponent<WebViewObject>();

            // Keeps the sprite assigned in the Inspector as the default preview.
            originSprite  = reviewImg.sprite;
            IsLogined = false;
        }

        // Use this for initialization
        void Start() {
            ourSahreContentWeb_url = Tags.appURL;

			// Each message from the web view is checked: any containing "error" ends sign-in, and
			// one starting with the redirect prefix, bare or after "url:", carries the
			// authorization code.
			webview.Init((string msg)=>{
                if(msg.Contains(authorizeErrorString)){
                    isLoaded = false;
                    OnClickCloseButton();
                    ToastView.Instance.ShowToast(LanguageHandler.operationFailed);
                    return;
                }

                // With this prefix, a message equal to callbackUrl + "/?code=abc" yields the code
                // "abc" once Replace strips the prefix.
                string preAdress = callbackUrl + "/?code=";
                string failAdress = string.Format("url:{0}", preAdress);

                if(msg.StartsWith(preAdress)){
                    // Once signed in, repeated redirect messages are ignored so the code is not
                    // exchanged twice.
                    if( IsLogined ){
                        return;
                    }

                    isLoaded = false;

                    string authorization_code = msg.Replace(preAdress, string.Empty);
                    StartLoginProcess( authorization_code );

                }else if( msg.StartsWith(failAdress) ){
                    if( IsLogined ){
                        return;
                    }

                    isLoaded = false;

                    string authorization_code = msg.Replace(failAdress, string.Empty);
                    StartLoginProcess( authorization_code );
                }
			});

            // Insets the web view by pixel margins in the order left, top, right, bottom.
            webview.SetMargins(155, 72, 155, 77);
        }   

        void Update(){
            if( transform.localScale == Vector3.zero ){
                return;
            }

            // While the panel is visible, Escape hides the sign-in web view and re-enables the
            // inputs it locked.
            if( Input.GetKeyDown( KeyCode.Escape ) ){
                EnableButtonAndIpnut( true );
                webview.SetVisibility( false );
            }
        }

		/// <summary>
		/// Loads the authorize URL with client_id, redirect_uri and response_type=code, and locks
		/// the panel inputs while the web view is up.
		/// </summary>
		void StartLogin(){
            string parameter = "client_id=" + apiKey + "&" +
                               "redirect_uri=" + callbackUrl + "&" +
                               "response_type=" + "code";

            string url = authorize_url + parameter;
            webview.LoadURL(url);
			webview.SetVisibility( true );
            isLoaded = true;

            EnableButtonAndIpnut( false );
		}

        /// <summary>
        /// Posts the code to the token endpoint as form fields; the callback reads token_type and
        /// access_token from the JSON reply and rebuilds the Authorization header before checking
        /// sign-in state.
        /// </summary>
        void StartLoginProcess(string authorization_code) {
            Dictionary<string, string> formData = new Dictionary<string, string>();
            Dictionary<string, string> header = new Dictionary<string, string>();
            formData.Add("grant_type", "authorization_code");
            formData.Add("client_id", apiKey);
            formData.Add("redirect_uri", callbackUrl);
            formData.Add("code", authorization_code);
            
            this.StartCoroutine(HttpCommunicator.getInstance().sendPostRequest(token_url, formData, (string tokenResult) => {
                JsonData getObj = JsonMapper.ToObject(tokenResult);
                
                string token_type = getObj["token_type"].ToString();
                string access_token = getObj["access_token"].ToString();

                this.token_type = token_type;
                this.access_token = access_token;

                header.Add("Authorization", token_type + " " + access_token);
                tokenAuthrizeHeader = header;

                // When already signed in, the call only refreshes the stored token and header.
                if( IsLogined ){
                    return;
                }

                if (access_token != string.Empty) {
                    IsLogined = true;

                    if( actionAfterSuccessLogin != null ){
                        actionAfterSuccessLogin();
                        actionAfterSuccessLogin = null;
                    }

                    // Resumes the share that CanIShare held back for sign-in; its first timeout
                    // is stopped, as the restart starts a fresh one.
                    if( outTimeCheck != null ){
                        StopCoroutine( outTimeCheck );
                    }
                    OnClickShareButton();

                    EnableButtonAndIpnut( true );
                    webview.SetVisibility( false );
                }
            }));
        }   

        /// <summary>
        /// Selectables under contentPanel are gathered once, so controls added later are not
        /// toggled.
        /// </summary>
        void EnableButtonAndIpnut( bool enabled ){
            if( arrayOfInputAndButton == null ){
                arrayOfInputAndButton = contentPanel.GetComponentsInChildren<Selectable>();
            }

            for(int i = 0; i < arrayOfInputAndButton.Length; i++){
                arrayOfInputAndButton[i].interactable = enabled;
            }
        }

        /// <summary>
        /// Without sign-in it opens the authorize page and returns false; when signed in it returns
        /// true right away and starts a GET to the story-user endpoint, whose reply closes the
        /// panel with a failure toast if isStoryUser reads false.
        /// </summary>
        private bool CanIShare(){
            bool canShare = true;
			if (!IsLogined) {
				StartLogin();
                canShare = false;
			} else {
				StartCoroutine(HttpCommunicator.getInstance().sendGetRequest(isStoyUser_url, (string result) => {
					JsonData storyUserJson = JsonMapper.ToObject(result);
					string isStoryUser = storyUserJson["isStoryUser"].ToString();
					// Matches both the JSON form "false" and the .NET form "False".
					if (isStoryUser.Contains("false") || isStoryUser.Contains(false.ToString())) {
                        canShare = false;
						OnClickCloseButton();
						ToastView.Instance.ShowToast(LanguageHandler.operationFailed);
					}
				}, tokenAuthrizeHeader));
			}
            return canShare;
        }

        /// <summary>
        /// Posts a fixed note text with the stored header; the reply is not used.
        /// </summary>
        public void ShareNote() {
            Dictionary<string, string> dataFormat = new Dictionary<string, string>();
            dataFormat.Add("content", "hahaha. this cafe is awsome!");
            StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(shareNote_url, tokenAuthrizeHeader, dataFormat, (string shareResult) => {
                
            }));
        }

        /// <summary>
        /// Uploads the screenshot as PNG, then posts a photo whose image_url_list is the upload
        /// reply and whose content is the typed description.
        /// </summary>
        public void ShareScreenShot(){
            if( !CanIShare() ){
                return;
            }


            // The overlay is shown once; CoCheckRequestOutTime reads this state to decide whether
            // the request is still pending.
            if( LoadingWait.Instance.loadingState != LoadingWait.LOADING_STATE.Shown ){
                LoadingWait.Instance.ShowLoading();
            }

            StartCoroutine(HttpCommunicator.getInstance().UploadPNG(uploadImg_url, tokenAuthrizeHeader, texture, (string result)=>{
                Dictionary<string, string> dataFormat = new Dictionary<string, string>();
                dataFormat.Add("image_url_list", result);
                dataFormat.Add("content", descriptionInput.text);

                StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(sharePhoto_url, tokenAuthrizeHeader, dataFormat, (string shareMsg) => { 
                    if (!string.IsNullOrEmpty(shareMsg)) {
                        if( shareResult != null ){
                            shareResult( true );
                        }
                        ToastView.Instance.ShowToast(LanguageHandler.operationSuccess);
                    } else {
                        if( shareResult != null ){
                            shareResult( false );
                        }
                        ToastView.Instance.ShowToast(LanguageHandler.operationFailed);
                    }
                    CompleteShare();
                }));
            }));
        }

        /// <summary>
        /// Posts the typed title and description as a link to the app URL with a fixed image, then
        /// reports the result like ShareScreenShot.
        /// </summary>
        public void ShareUrl(){
            if( !CanIShare() ){
                return;
            }


            if( LoadingWait.Instance.loadingState != LoadingWait.LOADING_STATE.Shown ){
                LoadingWait.Instance.ShowLoading();
            }

            // Builds the JSON object sent as the link_info form field; image is a one-element
            // array, and the typed title and description are escaped as JSON strings.
            string link_info = "{";
            link_info += "\"url\":\"" + ourSahreContentWeb_url + "\",";
            link_info += "\"requested_url\":\"" + ourSahreContentWeb_url + "\",";
            link_info += "\"host\":\"www.dalnelio.com\",";
            link_info += "\"title\":" + new JsonData(titleInput.text).ToJson() + ",";
            link_info += "\"image\":[\"" + ourShareContentImg_url + "\"],";
            link_info += "\"description\":" + new JsonData(descriptionInput.text).ToJson() + ",";
            // The section field is always sent as an empty string.
            link_info += "\"section\":\"" + "" + "\",";
            link_info += "\"type\":\"website\"";
            link_info += "}";

            Dictionary<string, string> dataFormat = new Dictionary<string, string>();
            dataFormat.Add("link_info", link_info);

            StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(shareLink_url, tokenAuthrizeHeader, dataFormat, (string shareMsg) => {                
                if (!string.IsNullOrEmpty(shareMsg)) {
                    if( shareResult != null ){
                        shareResult( true );
                    }
                    ToastView.Instance.ShowToast(LanguageHandler.operationSuccess);
                } else {
                    if( shareResult != null ){
                        shareResult( false );
                    }
                    ToastView.Instance.ShowToast(LanguageHandler.operationFailed);
                }
                CompleteShare();
            }));
        }

        /// <summary>
        /// Hides the loading overlay first, so OnClickCloseButton finds it already hidden.
        /// </summary>
        void CompleteShare(){
            LoadingWait.Instance.CompleteLoading();
            OnClickCloseButton();
        }

        /// <summary>
        /// Sends the logout request and marks the user signed out at once, without waiting for the
        /// reply.
        /// </summary>
        public void LoginOut() {
            if (!IsLogined) {
                print("IsLogined == null");
                return;
            }
            StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(logout_url,tokenAuthrizeHeader,null,(string result)=> {
            }));
            IsLogined = false;
        }

        /// <summary>
        /// Sends the unlink request and marks the user signed out at once, ignoring the reply.
        /// </summary>
        public void UnLinkApp() {
            if (!IsLogined) {
                return;
            }
            StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(unLink_url, tokenAuthrizeHeader, null, (string result) => {
            }));
            IsLogined = false;
        }
    }
}
