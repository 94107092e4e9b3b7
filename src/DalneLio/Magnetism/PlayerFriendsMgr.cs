/*
 * Keeps one lazily created manager that holds friend players and the item views shown for them on
 * a map's section buttons. Display requests need a Facebook login and wait in coroutines until the
 * friend list is filled. They keep the friends whose day or night section lies on the current map,
 * drop duplicates that share a section, and parent an item view under each matching button.
 * Setting a friend's ID posts to GET_URL and fills its sections from the reply.
 * SubmitPlayerNewSection writes the player model's new sections into the first list entry and
 * posts it to SET_URL. InitMgr must run before any display call, since it creates both lists and
 * the container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism{
	public class PlayerFriendsMgr  {
		private PlayerFriendsMgr(){}
		private const string playerPrefPath = "SectionMaps/PlayerInfo";
		public const string SET_URL = "http://api.game-server.example/set";
		public const string GET_URL = "http://api.game-server.example/get";
		#region Singleton
		/// <summary>
		/// Created on the first read of Instance, with no locking.
		/// </summary>
		private static PlayerFriendsMgr instance = null;

		/// <summary>
		/// Singleton PlayerFriendsMgr get
		/// </summary>
		public static PlayerFriendsMgr Instance{
			get{
				if (instance == null) 
					instance = new PlayerFriendsMgr();
				return instance;
			}
		}
		#endregion

		public List<FriendPlayer> ListOfPlayers; // List of friends player
		public List<FriendItemView> ListOfFriendItems;
		private GameObject playerPref; //찜목록에서 사용되는 플레이어 프레팹
		public Transform itemContainer;
		private int prevMapId = -1;
		/// <summary>
		/// Starts as Endless, so the first Day or Night display always recycles any existing items.
		/// </summary>
		private PlayMode prevMode = PlayMode.Endless;
		/// <summary>
		/// Channel of FriendPlayer 
		/// </summary>
		public enum CHANNEL{
			FACEBOOK,
			KAKAO
		}

		#region Distinct Region
		/// <summary>
		/// Get Distinct Friends List without repeat positions
		/// </summary>
		/// <param name="players">Players.</param>
		/// <returns>New list disinct from "players"</returns>
		public static List<FriendPlayer> Distinct(List<FriendPlayer> players,PlayMode mode){
			// For null or a single friend the same list object is returned, not a copy.
			if (players == null || players.Count < 2) // With 1 or less friend, can not compare
				return players;
			var result = new List<FriendPlayer> ();

			// The first friend holding each section wins; sections 401, 401, 402 keep the first
			// and third friends. Any other mode matches no case and yields an empty list.
			switch (mode) {
			case PlayMode.Day:
				for (int i = 0; i < players.Count; i++) {
					if(result.Exists(sender => sender.DaySection ==  players[i].DaySection) == false)
						result.Add(players[i]);
				}
				break;
			case PlayMode.Night:
				for (int i = 0; i < players.Count; i++) {
					if(result.Exists(sender => sender.NightSection ==  players[i].NightSection) == false)
						result.Add(players[i]);
				}
				break;
			}

			return result;
		}

		/// <summary>
		/// Compare FriendPlayer in section of moon or sun
		/// </summary>
		public class DistinctSection<T> : IEqualityComparer<FriendPlayer>{
			PlayMode disMode;
			public DistinctSection(PlayMode mode) {
				if (mode == PlayMode.Endless)
					Debug.LogWarning("Only Support [Day and Night] Mode!");
				disMode = mode;
			}

			#region IEqualityComparer implementation

			/// <summary>
			/// Compares the section for the mode given to the constructor.
			/// </summary>
			public bool Equals (FriendPlayer x, FriendPlayer y)
			{
				switch (disMode) {
				case PlayMode.Day:
					return x.DaySection == y.DaySection;
				case PlayMode.Night:
					return x.NightSection == y.NightSection;
				}

				// Endless and any other mode fall back to comparing day sections.
				return x.DaySection == y.DaySection;
			}

			public int GetHashCode (FriendPlayer obj)
			{
				return obj.GetHashCode();
			}
			#endregion
		}
		#endregion

		public GameObject PlayerPref{
			get{
				if (playerPref == null)
					playerPref = Resources.Load<GameObject> (playerPrefPath);
				return playerPref;
			}
		}

		public void InitMgr(){
			ListOfPlayers = new List<FriendPlayer>();
			ListOfFriendItems = new List<FriendItemView>();
			GameObject ic = new GameObject ("ItemContainer");
			itemContainer = ic.transform;
		}

		/// <summary>
		/// Display the players in mapId
		/// </summary>
		/// <param name="mapId">Map identifier.</param>
		/// <param name="mode">Mode.</param>
		public void DisplayPlayersInMap(int mapId,PlayMode mode,GameObject map){ 
			if (!FB.IsLoggedIn){
				return;
			}
			// An empty list defers to a coroutine that polls until friends arrive and then calls
			// this method again.
			if (Instance.ListOfPlayers == null || Instance.ListOfPlayers.Count <= 0) {
				CoroutineUtil.StartMonoCoroutine (CoSafelyDisplayPlayersInMap (mapId, mode, map));
				return;
			}

			//Destroy other friends' discrip items
			if (prevMode != mode) {
				for (int i = 0; i < Instance.ListOfFriendItems.Count; i++) {
					if(Instance.ListOfFriendItems[i]!=null)
						ListOfFriendItems [i].Recycle ();
				}
			}
			prevMapId = mapId;
			prevMode = mode;
			List<FriendPlayer> playerList = new List<FriendPlayer>();
			
			switch(mode){
			case  PlayMode.Night:
				// The hundreds digit of a section encodes the map, so NightSection 305 gives 305 /
				// 100 = 3, which matches mapId 2. A section of 0 means no data yet: that friend is
				// left out here and gets a coroutine that shows it once its sections load.
				playerList = Instance.ListOfPlayers.FindAll(sender =>{
					if (sender.NightSection != 0)
						return sender.NightSection / 100 == (mapId + 1);
					else{
						CoroutineUtil.Instance.StartCoroutine(CoDisplayFriendItem(sender,mapId,PlayMode.Night,map));
						return false;
					}
				});
				break;
			case PlayMode.Day:
				playerList = Instance.ListOfPlayers.FindAll(sender =>{
					if(sender.DaySection != 0)
						return sender.DaySection / 100 == (mapId+1);
					else{ 
						CoroutineUtil.Instance.StartCoroutine(CoDisplayFriendItem(sender,mapId,PlayMode.Day,map));
						return false;
					}
				});
				break;
			}
			if (playerList.Count < 1)
				return;
			
			// Under button nodes
			DisplayItemUnderButtonNodes (mode,map,Distinct(playerList,mode));
		}

		void DisplayItemUnderButtonNodes(PlayMode mode,GameObject map,List<FriendPlayer> players){
			// Stops if a battle scene, a destroyed map or a different play mode has made this
			// request stale.
			if (IsDisplayConditionChanged(mode,map)){
				return;
			}

			SectionButton[] sbs = map.GetComponentsInChildren<SectionButton>();
			for (int i = 0; i < players.Count; i++) {
				var p = players[i];
				// Both sections must be loaded, even though only one is used for the current mode.
				if(p.DaySection == 0||p.NightSection == 0)
					continue;
				
				SectionButton section = null;
				switch(mode){
				case PlayMode.Day:
					section = Array.Find(sbs,sender =>sender.SectionID == p.DaySection);
					break;
				case PlayMode.Night:
					section = Array.Find(sbs,sender => sender.SectionID == p.NightSection);
					break;
				}

				// A button that already has an item child is skipped, which keeps one item per
				// button.
				if (section ==null || section.GetComponentInChildren<FriendItemView>() != null)
					continue;
				
				// Views are reused per friend ID, so an existing view is moved to the new button
				// rather than duplicated.
				FriendItemView item = ListOfFriendItems.Find (sender => sender.player.ID == p.ID);
				if (item == null) {
					GameObject go = GameObject.Instantiate (PlayerPref);
					item = go.GetComponent<FriendItemView> ();
					ListOfFriendItems.Add (item);
				}

				item.transform.SetParent (section.transform, false);
				item.InitItem (p,section.SectionID);
				Debug.Log ("player" + p.Name+" spawn item OK");
			}
		}

		IEnumerator CoDisplayFriendItem(FriendPlayer player,int mapId,PlayMode mode,GameObject map){
			Debug.Log("in co display friend item ...");
			// Checks once a second until both sections are nonzero, giving up if the scene, mode
			// or map changes.
			while (player.DaySection == 0 || player.NightSection == 0){
				if (IsDisplayConditionChanged(mode,map)){
					yield break;
				}
				yield return new WaitForSeconds (1.0f);
			}
	
			FriendPlayer[] fp = new FriendPlayer[]{player};
			DisplayItemUnderButtonNodes(mode,map,fp.ToList());
		}

		public void DisplayPlayersInMap(PlayMode mode){
			if (!FB.IsLoggedIn){
				return;
			}
			int mapId = MapViewController.Instance.CurrentIndex;
			// The map object is found by its Day-named clone for the current index, whatever the
			// mode.
			GameObject map = GameObject.Find(string.Format("UIMap_Day_{0}(Clone)",mapId));
			CoroutineUtil.StartMonoCoroutine(CoSafelyDisplayPlayersInMap(mapId,mode,map));
		}

		IEnumerator CoSafelyDisplayPlayersInMap(int mapId, PlayMode mode,GameObject map){
			// Waits one second, then checks every frame until the friend list has entries.
			yield return new WaitForSeconds (1.0f);
			Debug.Log ("** in safely display players in map");
			while (Instance.ListOfPlayers == null || Instance.ListOfPlayers.Count <= 0) {
				if(IsDisplayConditionChanged(mode,map))
					yield break;
				yield return null;
			}
			DisplayPlayersInMap(mapId,mode,map);
		}

		bool IsDisplayConditionChanged(PlayMode mode,GameObject map){
			// Map is compared with Unity's overloaded null, so a destroyed map counts as changed.
			return GameSceneManager.Instance.CurrentScene == GameScene.Battle
			               || GameSceneManager.Instance.CurrentScene == GameScene.EndlessBattle
			               || map == null
			               || BattleManager.Instance.CurrentPlayMode != mode;
		}

		/// <summary>
		/// Send Player New Section 
		/// </summary>
		public void SubmitPlayerNewSection(){
			// Requires an initialised player model, a nonempty friend list and a login.
			if (PlayerModel.IsInited == false)
				return;
			if (ListOfPlayers == null || ListOfPlayers.Count < 1)
				return;
			if (!FB.IsLoggedIn){
				return;
			}
			ListOfPlayers [0].DaySection = PlayerModel.Instance.NewDaySection;
			ListOfPlayers [0].NightSection = PlayerModel.Instance.NewNightSection;

			string postId = ListOfPlayers [0].PostId;
			string info = ListOfPlayers [0].ToString ();
			Dictionary<string, string> data = new Dictionary<string, string> ();
			data.Add ("id", postId);
			data.Add ("info", info);

			// The post runs as a coroutine on DJTJMgr; the response is only logged.
			DJTJMgr.Instance.StartCoroutine (DJTJMgr.Instance.PostData (data,SET_URL,(res => {
				Debug.Log("sub result"+res);
			})));
			
		}


		/// <summary>
		/// Parsing JSON string
		///"info":{"name":"...","daysection":400,"nightsection":400}
		/// </summary>
		public class FriendPlayer{
			
			public FriendPlayer(string id,string name,CHANNEL channel)
			{
				Name = name;
				Channel = channel;
				// PostId joins the channel enum name and the id, e.g. FACEBOOK and 1234 give
				// FACEBOOK1234. It must be set before ID, because the ID setter sends a request
				// that reads PostId.
				PostId = string.Format("{0}{1}",channel.ToString(),id);
				ID = id;
			}

			string id; 
			public string ID{
				get{ return id;}
				set
				{
					id = value;
					// Every assignment posts a new request; sections are filled later, when the
					// reply arrives.
					PlayerFriendsMgr.Instance.GetPlayerInfo(this);
				}
			}
			public string PostId{get;private set;} // Platfrom + ID ,e.g"FACEBOOK1234","KAKAO23434"
			public string Name{get;set;}

			public CHANNEL Channel{get;set;}
			public int DaySection{ get; set;}
			public int NightSection{ get; set;}

			public Sprite Photo{ get; set; }

			public override string ToString ()
			{
				// Builds JSON by hand: the name is escaped through LitJson and the sections are
				// written as quoted strings, e.g.
				// {"name":"A","daysection":"401","nightsection":"100"}.
				string result = "{";
				result += string.Format("\"name\":{0},",new JsonData(Name).ToJson());
				result += string.Format("\"daysection\":\"{0}\",",DaySection);
				result += string.Format("\"nightsection\":\"{0}\"",NightSection);
				result += "}";
				return result;
			}
		}

		/// <summary>
		/// Gets the player info.
		/// </summary>
		/// <param name="player">Player.</param>
		public void GetPlayerInfo(FriendPlayer player)
		{
			string postId = player.PostId;
			Dictionary<string, string> data = new Dictionary<string, string> ();
			data.Add ("id", postId);
			DJTJMgr.Instance.StartCoroutine (DJTJMgr.Instance.PostData (data,GET_URL,result => {
				try{
					// A reply that parses as an integer is handled first: a negative value for the
					// list's first player sets both sections to 100, and any other integer leaves
					// the player unchanged.
					int  id = int.Parse(result);
					if(id < 0 && ListOfPlayers.IndexOf(player) == 0){
						player.DaySection = 100;
						player.NightSection = 100;
					}
				}catch{
					try
					{
						// A non-numeric reply is read as JSON; going through ToString before
						// int.Parse lets it accept sections sent as numbers or strings.
						JsonData p = JsonMapper.ToObject(result);
						player.DaySection = int.Parse(p["daysection"].ToString());
						player.NightSection = int.Parse(p["nightsection"].ToString());

						// Sections returned as 0 become 100, so polling coroutines can finish.
						if(player.DaySection ==0)
							player.DaySection = 100;
						if(player.NightSection ==0 )
							player.NightSection = 100;
					}catch(Exception){
					}

				}
			}));
		}
	}

}
