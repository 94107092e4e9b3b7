/*
 * Holds two things: static per-language strings (share titles, score phrases, tips, share
 * messages) and a component that localizes its own GameObject. On Awake the component reads I2
 * Localization's current language code and, depending on _tartgetResource, swaps in the matching
 * Image sprite or Spine SkeletonDataAsset. Unknown codes and empty slots fall back to the English
 * entry. The static helpers expose the language code so other classes can branch on it, for
 * example on zh-CN.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using I2.Loc;

public class LanguageHandler : MonoBehaviour {

	/// <summary>
	/// Share titles, one per language prefix: cn, tw, en, ko and ja.
	/// </summary>
	public const string cn_ShareTittle = "好游戏推荐";
	public const string tw_ShareTittle = "好遊戲推薦嘍！";
	public const string en_ShareTittle = "Funny game!";
	public const string ko_ShareTittle = "좋은 게임 추천!";
	public const string ja_ShareTittle = "面白いゲームオススメ";

	/// <summary>
	/// Each language has a "beat" prefix ending in a line break and a "people" suffix, used as a
	/// pair around a value.
	/// </summary>
	public const string cn_beat = "您击败了\n";
	public const string cn_people = "的人";
	public const string tw_beat = "擊敗了\n";
	public const string tw_people = "的人";
	public const string en_beat = "You have defeat\n";
	public const string en_people = "other players";
	public const string ko_beat = "당신은 격파했다\n";
	public const string ko_people = "의 사람";
	public const string ja_beat = "あなたは\n";
	public const string ja_people = "の人を破った";

	/// <summary>
	/// Each tip string packs several tips separated by '|'.
	/// </summary>
	public const string cn_tip = "完成右上角的每日任务可得钻石|看广告可充能量|点击设置菜单的机器人图标开启或关闭压力感应";
	public const string tw_tip = "完成右上角的每日任務可得鑽石|看廣告可充能量|点击设置菜单的机器人图标开启或关闭压力感应";
	public const string en_tip = "Finish the daily missions to get diamonds on the right-top corner|Watching ads can supply energy free|Click the robot button Under setting menu to oper or close the 3D touch";
	public const string ja_tip = "完成右上あたりの毎日任務を獲得できるダイヤモンドですよね|観覧広告で無料のエネルギーを補給しなければならない|セットメニューのロボットのアイコンをクリックすると、または閉鎖に誘導する3D touch";
	public const string ko_tip = "완성 주십시오 의 일일 임무 를 받 을 수 있다. 다이아몬드 이여|관람 광고 를 공짜 로 에너지 를 보충 한 다|Click the robot button Under setting menu to open or close the 3D touch";

	/// <summary>
	/// These two strings have no language prefix and exist in only one version.
	/// </summary>
	public const string operationSuccess="성공적인 작업";
	public const string operationFailed="작업이 실패"; 

	public const string cn_GuideClickToGoOn = "点击继续";
	public const string tw_GuideClickToGoOn = "点击继续";
	public const string en_GuideClickToGoOn = "Click to continue";
	public const string ja_GuideClickToGoOn = "続行をクリック";
	public const string ko_GuideClickToGoOn = "Click to continue";

	/// <summary>
	/// Five entries per language, in the same index order across languages. In the English array,
	/// entry 2 ends with "My record is: " and entry 3 is "score!", so those two surround a score.
	/// </summary>
	public static string[] cn_contentS = {
		"玩MR.Q，便便蹲到麻，各种求挑战！",
		"求帮助！臣妾过不去啊!",
		"我又一次突破了极限！",
		"分!",
		"太烧脑了，你能全三星通关吗？"
	};

	public static string[] tw_contentS = {
		"玩Mr.Q，便便時ㄍ一ㄥ到腿麻，真的超級贊！",
		"SOS！！！這關玩到腦脫線！",
		"最高分耶！等你們來破我的",
		"分記錄嘍！",
		"太燒腦啦！真不信誰能全滿星通關！"
	};

	public static string[] en_contentS = {
		"Mr.Q is amazing, I won again!",
		"Hmmm...Mr.Q is extremely hard, help me!",
		"I challenge myself once more! My record is: ",
		"score!",
		"This game is incredible, Can you clear it?"
	};

	public static string[] ko_contentS = {
		"화장실에 가다가 미스터 Q에 빠져 다리에 쥐날 정도. 도전들, 얼른 와라!",
		"도와줘! 제가 넘어가지 못하고 있어요!",
		"또 기록을 갱신했습니다!",
		"점!",
		"너무 어렵네. 별 3개로 관문을 뚫을 수 있어요?"
	};

	public static string[] ja_contentS = {
		"ミスターキューにハマってトイレ時間が長くなっちゃう。どんどん挑戦してこい！",
		"助けて！アタシできないんだもの！",
		"もう一度限界を超えた！",
		"点だ!",
		"難しすぎる！あなたは三ツ星でクリアできますか？"
	};

	/// <summary>
	/// One asset per supported language; Enlish is also the fallback when another slot is empty.
	/// </summary>
	[Serializable]
	public class SkeletonResources {
		public SkeletonDataAsset ChineseSimplefy;
		public SkeletonDataAsset Enlish;
		public SkeletonDataAsset ChineseTraditional;
		public SkeletonDataAsset Japanese;
		public SkeletonDataAsset Kore;
	}

	[Serializable]
	public class SpriteResources {
		public Sprite ChineseSimplefy;
		public Sprite Enlish;
		public Sprite ChineseTraditional;
		public Sprite Japanese;
		public Sprite Kore;
	}

	/// <summary>
	/// Chooses whether this component swaps an Image sprite or a SkeletonAnimation data asset.
	/// </summary>
	enum TartgetResource {
		IMAGE,
		SKELETON_ANIM
	}

	[SerializeField, Header("请在Inspector中把我放在SkeletonAnimation上面")]
	TartgetResource _tartgetResource;

	[SerializeField]
	SkeletonResources _skeletonResources;

	[SerializeField]
	SpriteResources _spriteResources;

	/// <summary>
	/// The swap runs once at Awake; nothing here repeats it when the language changes later.
	/// </summary>
	void Awake()
	{
		OnResetLanguage ();
	}

	void OnResetLanguage()
	{
		// Each enum value maps to exactly one reset method.
		switch (_tartgetResource) {
		case TartgetResource.IMAGE:
			ResetImage ();
			break;
		case TartgetResource.SKELETON_ANIM:
			ResetSkeletonAnim ();
			break;
		}
	}

	void ResetImage()
	{
		// Needs an Image on the same GameObject. Codes are matched exactly, so e.g. "fr" or
		// "zh-HK" falls through to the English sprite.
		var image = GetComponent<Image> ();
		Sprite targetSprite = null;
		switch (GetCurrentLanguageString()) {
		case "zh-CN":
			targetSprite = _spriteResources.ChineseSimplefy;
			break;
		case "ko":
			targetSprite = _spriteResources.Kore;
			break;
		case "ja":
			targetSprite = _spriteResources.Japanese;
			break;
		case "zh-TW":
			targetSprite = _spriteResources.ChineseTraditional;
			break;
		case "en":
		default:
			targetSprite = _spriteResources.Enlish;
			break;
		}
		// An unassigned language slot also falls back to English; if English is unassigned too,
		// the sprite is set to null.
		if (targetSprite == null) {
			targetSprite = _spriteResources.Enlish;
		}
		image.sprite = targetSprite;
	}

	void ResetSkeletonAnim ()
	{
		var skeletonAnimation = GetComponent<SkeletonAnimation> ();
		SkeletonDataAsset targetAsset = null;
		switch (GetCurrentLanguageString()) {
		case "zh-CN":
			targetAsset = _skeletonResources.ChineseSimplefy;
			break;
		case "ko":
			targetAsset = _skeletonResources.Kore;
			break;
		case "ja":
			targetAsset = _skeletonResources.Japanese;
			break;
		case "zh-TW":
			targetAsset = _skeletonResources.ChineseTraditional;
			break;
		case "en":
		default:
			targetAsset = _skeletonResources.Enlish;
			break;
		}
		// If no asset resolves even after the English fallback, the existing skeletonDataAsset is
		// left in place.
		if (targetAsset == null) {
			targetAsset = _skeletonResources.Enlish;
		}
		if (targetAsset != null) {
			skeletonAnimation.skeletonDataAsset = targetAsset;
		}
		// Logs the name of the asset in use after the swap.
		Debug.Log (skeletonAnimation.skeletonDataAsset.name);
	}

	/// <summary>
	/// Returns the I2 Localization code unchanged; the switches above compare it against "zh-CN",
	/// "ko", "ja", "zh-TW" and "en".
	/// </summary>
	public static string GetCurrentLanguageString()
	{
		return LocalizationManager.CurrentLanguageCode;
	}

	/// <summary>
	/// Exact, case-sensitive comparison, so "zh-TW" and "zh-cn" return false.
	/// </summary>
	public static bool IsCurrentLanguageZhCn(){
		return LocalizationManager.CurrentLanguageCode.Equals ("zh-CN");
	}


}
