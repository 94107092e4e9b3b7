/*
 * Maps each of the three bundle identifiers in Tags to its own setup method; any other identifier
 * matches no case, and nothing runs.
 */
using UnityEngine;
namespace DalneLio.Magnetism {
	public class PublishBundleMgr {
		public static void SwitchChannel(string bundleId){
			switch (bundleId) {
			case Tags.BId_zenvovex_mrq:
				SetAsInland ();
				break;
			case Tags.Bid_zenvovex_amazing:
				SetAsOverseas ();
				break;
			case Tags.BId_taldebex_mrq:
				SetAsTaldebex ();
				break;
			}
		}
		static void SetAsInland(){
		}
		static void SetAsOverseas(){
		}
		static void SetAsTaldebex(){
		}
	}
}
