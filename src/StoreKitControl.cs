/*
 * Singleton component with no members of its own.
 */
using UnityEngine;

public class StoreKitControl : MonoSingleton<StoreKitControl>
{	
}
