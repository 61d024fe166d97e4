/*
 * Keeps the tiles marked for digging so they can be saved and restored with a den. On save,
 * parseChildren rebuilds a guid-keyed tag dictionary from Zone.instance.digTiles, and getData
 * stamps each tag with its tile's current position. On load, setData stores the incoming list and
 * applyDigZones re-marks each tile whose guid, position and Filled state still match.
 * zoneGridElementLookUps is filled by parseChild and never cleared, and getData uses it to get
 * from a tag back to its tile. Each method catches its own exceptions and passes them to
 * DebugManager instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZoneGridTaggedDataManager : BaseDataManager<BVModels.ZoneGridTaggedList> {
        /// <summary>
        /// Maps each guid to the tile parseChild last saw with that guid; getData reads tile
        /// positions through this map.
        /// </summary>
        private Dictionary<int, ZoneGridElement> zoneGridElementLookUps;

        public ZoneGridTaggedDataManager(Transform targetTransform=null):base(targetTransform) {
            voItems = new BVModels.ZoneGridTaggedList();
            zoneGridElementLookUps = new Dictionary<int, ZoneGridElement>();
        }

        public override void parseChildren() {
            try {
                // Starting from an empty dictionary drops tags for tiles no longer in digTiles;
                // parseChild then re-adds each tile that is still tagged.
                voItems.serializableItems = new Dictionary<int, BVModels.ZoneGridTag>();

                foreach (ZoneGridElement zge in Zone.instance.digTiles) {
                    // Only tiles with y of 2 or more are kept, so a tagged tile at y = 1 is not
                    // saved.
                    if ((zge != null) && (zge.position.y >= 2)) {
                        parseChild(zge);
                    }
                }
            } catch (Exception e) {
                MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e, this);
            }
        }

        public override void saveChild(object child) {
            if (child is ZoneGridElement) {
                parseChild((ZoneGridElement)child);
            }
        }

        /// <summary>
        /// Adds a tag only when tag_Dig is set. An existing tag for the guid is reused, so calling
        /// this twice for one tile leaves one entry. The position is not set here; getData fills it
        /// in.
        /// </summary>
        private void parseChild(ZoneGridElement zge) {
            try {
                if ((zge != null) && zge.tag_Dig) {
                    zoneGridElementLookUps[zge.guid] = zge;

                    BVModels.ZoneGridTag zgt = null;

                    if (!voItems.serializableItems.ContainsKey(zge.guid)) {
                        zgt = new BVModels.ZoneGridTag();
                        voItems.serializableItems[zge.guid] = zgt;
                    } else {
                        zgt = (BVModels.ZoneGridTag)voItems.serializableItems[zge.guid];
                    }

                    if (zgt != null) {
                        zgt.guid = zge.guid;
                        voItems.serializableItems[zge.guid] = zgt;
                    }
                }

            } catch (Exception e) {
                MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e, this);
            }
        }

        public override void addChild(object child) {
            try {
                // Skips tiles whose guid serializableItems already holds, so adding the same tile
                // again does nothing.
                if ((child != null) && (child is ZoneGridElement) && !serializableItems.ContainsKey(((ZoneGridElement)child).guid)) {
                    parseChild((ZoneGridElement)child);
                }

            } catch (Exception e) {
                MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e, this);
            }
        }

        public override void removeChild(object child) {
            try {
                // Removal is by guid only; the tile's entry in zoneGridElementLookUps stays.
                if ((child != null) && (child is ZoneGridElement) && serializableItems.ContainsKey(((ZoneGridElement)child).guid)) {
                    ZoneGridElement zge = (ZoneGridElement)child;

                    if (zge != null) {
                        voItems.serializableItems.Remove(zge.guid);
                    }
                }
            } catch (Exception e) {
                MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e, this);
            }
        }

        public override void setData(object data) {
            try {
                // When UserControl.IsMyDen is false, the passed data is ignored and an empty list
                // is used, so no dig marks are restored.
                if (!UserControl.IsMyDen) {
                    voItems = new BVModels.ZoneGridTaggedList();
                } else {
                    // If data is of another type, the cast throws; the catch logs it and voItems
                    // keeps its previous value.
                    voItems = (BVModels.ZoneGridTaggedList)data;
                }

                // Ensures later loops find a non-null dictionary, including when data was null.
                if ((voItems == null) || (voItems.serializableItems == null)) {
                    if (voItems == null) {
                        voItems = new BVModels.ZoneGridTaggedList();
                    }

                    voItems.serializableItems = new Dictionary<int, BVModels.ZoneGridTag>();
                }
            } catch (Exception e) {
                MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e, this);
            }

        }

        /// <summary>
        /// Works on whatever setData last stored. For example, a tag for guid 7 saved at (3,4,0)
        /// re-marks tile 7 only if that tile is still at (3,4,0) and Filled; if it is at (3,5,0) or
        /// already dug, it is skipped.
        /// </summary>
        public void applyDigZones(Action callBack) {
            try {
                if ((voItems != null) && (voItems.serializableItems != null)) {

                    foreach (KeyValuePair<int, BVModels.ZoneGridTag> kp in voItems.serializableItems) {
                        BVModels.ZoneGridTag zgt = kp.Value;
                        ZoneGridElement zge = ZoneGrid.zoneLookupByGuid[zgt.guid];

                        if (zge != null) {
                            if ((zge.position.x == zgt.position.x) &&
                                (zge.position.y == zgt.position.y) &&
                                (zge.position.z == zgt.position.z) &&
                                (zge.digState == DigStateEnum.Filled)) {

                                zge.tag_Dig = true;
                                Zone.instance.digTiles.Add(zge);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e, this);
            }

            // Runs even if the loop above threw partway, leaving later tags unapplied, so colors
            // are still refreshed and callBack is still invoked.
            Zone.instance.UpdateTileColorsForDigTiles(false);

            callBack();
        }

        public override object getData(bool skipParseChildren=false) {
            try {
                guaranteedInit();

                if (!skipParseChildren) {
                    parseChildren();
                }

                if ((voItems != null) && (voItems.serializableItems != null)) {

                    // When saveMarkedTiles is off, an empty list replaces voItems and is returned,
                    // so the parsed tags are discarded and no marks are saved.
                    if (!MonoSingleton<TutorialManager>.instance.saveMarkedTiles) {
                        voItems = new BVModels.ZoneGridTaggedList();
                    } else {
                        foreach (KeyValuePair<int, BVModels.ZoneGridTag> kp in voItems.serializableItems) {
                            // Copies each tile's current x, y and z into its tag, which is the
                            // position applyDigZones later compares against. If skipParseChildren
                            // is true and a tag from setData has a guid parseChild never recorded,
                            // this Dictionary indexer throws; the catch then runs and null is
                            // returned.
                            if (zoneGridElementLookUps[kp.Value.guid] != null) {
                                ZoneGridElement zge = zoneGridElementLookUps[kp.Value.guid];
                                kp.Value.position = new BVModels.BVVector3(zge.position.x, zge.position.y, zge.position.z);
                            }
                        }
                    }

                    return voItems;
                }
            } catch (Exception e) {
                MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e, this);
            }

            // Also reached when voItems or its dictionary is null.
            return null;
        }
    }
