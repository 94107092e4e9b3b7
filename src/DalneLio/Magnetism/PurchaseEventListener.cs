/*
 * Declares an empty MonoBehaviour with no fields or behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DalneLio;
using ProMediaButton;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;



namespace DalneLio.Magnetism
{
    public class PurchaseEventListener : MonoBehaviour {
    
    }
}
