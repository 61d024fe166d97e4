/*
 * Singleton Unity component that plugs a ZoneGridTaggedDataManager into BaseDataControl and
 * re-collects dig-tagged tiles on every save.
 */
using UnityEngine;

public class ZoneGridTaggedDataControl : BaseDataControl<BVModels.ZoneGridTaggedList> {
        private static ZoneGridTaggedDataControl _instance;

        /// <summary>
        /// Found once with FindObjectOfType and cached. If none is found, it logs, returns null and
        /// searches again on the next call.
        /// </summary>
        public static ZoneGridTaggedDataControl instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType(typeof (ZoneGridTaggedDataControl)) as ZoneGridTaggedDataControl;

                    if (_instance == null) {
                        Debug.Log("No ZoneGridTaggedDataControl found!");
                        return null;
                    }
                }

                return _instance;
            }
        }

        public override void saveData(bool skipParseChildren=false) {

            // Runs regardless of skipParseChildren, so every save first rebuilds the tag list from
            // the current dig tiles.
            dataManager.parseChildren();


            base.saveData();
        }

        public override void initDataControl() {
            dataManager = new ZoneGridTaggedDataManager();
        }
    }
