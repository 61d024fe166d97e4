/*
 * Queues the daily bonus popup once the game is fully loaded and the user is in their own den;
 * otherwise it stores the bonus level so that GameInitted can retry it.
 */
using UnityEngine;

class DailyBonusControl
{
    /// <summary>
    /// -1 means no bonus is pending.
    /// </summary>
    private static int _waitingForGameToInit = -1;

    public static void GameInitted()
    {
        if(_waitingForGameToInit >= 0)
        {
            ShowDailyBonus(_waitingForGameToInit);
        }
    }

    public static void ShowDailyBonus(int bonusLevel)
    {
        if(SceneControl.gameFullyLoaded && UserControl.IsMyDen)
        {
            SequentialPopupManager.instance.QueuePopupItem(new SequentialPopupItem { seqType = SequentialPopupType.DailyBonus, value = bonusLevel }, false);
            _waitingForGameToInit = -1;
        }
        else
        {
           _waitingForGameToInit = bonusLevel;
        }
    }
}
