/*
 * Drives one attribute row of the upgrade panel. SetTower binds the row to a tower and copies the
 * live stat into a pending value, attributeNum. AddAttribute and SubtractAttribute move that value
 * by a fixed step for each tower type and keep a shared count in the UpgradeHandler.
 * ConfirmAttribute writes the pending value back to the tower and ResetAttribute throws it away.
 * SetTower and SetUpHandler must both run before any other member is used, since every path reads
 * towerHandler or upHandler.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class AttributeHandler : MonoBehaviour {
 
    /// <summary>
    /// attributeType picks the slot: 1 is range, 2 is damage or its Sonic counterpart, 3 is rate or
    /// its Sonic counterpart. It maps to index attributeType - 1 in both counter arrays. Any other
    /// value matches no branch in the stat updates.
    /// </summary>
    [Header("Settings")]
    public int attributeType;
 
    private GameObject tower;
    private TowerHandler towerHandler;
    private UpgradeHandler upHandler;
    /// <summary>
    /// Cached in SetTower; AddAttribute, SubtractAttribute and Update branch on it, while
    /// ConfirmAttribute and ResetAttribute read towerHandler.type instead.
    /// </summary>
    private MainHandler.Tower towerType;
 
    private Text attributeText;
 
    /// <summary>
    /// Pending stat value. SetTower or ResetAttribute seeds it from the tower, each add or subtract
    /// shifts it by one step, and only ConfirmAttribute writes it to the tower.
    /// </summary>
    private float attributeNum;
 
    private void Awake() {
        attributeText = GetComponentInChildren<Text>();
    }
 
    /// <summary>
    /// Redraws the label every frame as committed points plus queued points for this slot, so 4
    /// committed and 2 queued on slot 1 shows "Range: 6". It stays idle until SetTower has set
    /// tower, and by then upHandler must also be set.
    /// </summary>
    private void Update() {
        if(tower != null) {
            //Cannon
            if(towerType == MainHandler.Tower.Cannon) {
                if(attributeType == 1) {
                    attributeText.text = "Range: " + (towerHandler.attributeCounter[0] + upHandler.tempAttributeCounter[0]);
                } else if(attributeType == 2) {
                    attributeText.text = "Damage: " + (towerHandler.attributeCounter[1] + upHandler.tempAttributeCounter[1]);
                } else if(attributeType == 3) {
                    attributeText.text = "Rate of Fire: " + (towerHandler.attributeCounter[2] + upHandler.tempAttributeCounter[2]);
                }
            //Railgun
            } else if(towerType == MainHandler.Tower.Railgun) {
                if(attributeType == 1) {
                    attributeText.text = "Range: " + (towerHandler.attributeCounter[0] + upHandler.tempAttributeCounter[0]);
                } else if(attributeType == 2) {
                    attributeText.text = "Damage: " + (towerHandler.attributeCounter[1] + upHandler.tempAttributeCounter[1]);
                } else if(attributeType == 3) {
                    attributeText.text = "Rate of Fire: " + (towerHandler.attributeCounter[2] + upHandler.tempAttributeCounter[2]);
                }
            //Laser
            } else if(towerType == MainHandler.Tower.Laser) {
                if(attributeType == 1) {
                    attributeText.text = "Range: " + (towerHandler.attributeCounter[0] + upHandler.tempAttributeCounter[0]);
                } else if(attributeType == 2) {
                    attributeText.text = "Power: " + (towerHandler.attributeCounter[1] + upHandler.tempAttributeCounter[1]);
                } else if(attributeType == 3) {
                    attributeText.text = "Tick Rate: " + (towerHandler.attributeCounter[2] + upHandler.tempAttributeCounter[2]);
                }
            //Sonic
            } else if(towerType == MainHandler.Tower.Sonic) {
                if(attributeType == 1) {
                    attributeText.text = "Range: " + (towerHandler.attributeCounter[0] + upHandler.tempAttributeCounter[0]);
                } else if(attributeType == 2) {
                    attributeText.text = "Slow Percentage: " + (towerHandler.attributeCounter[1] + upHandler.tempAttributeCounter[1]);
                } else if(attributeType == 3) {
                    attributeText.text = "Slow Spread: " + (towerHandler.attributeCounter[2] + upHandler.tempAttributeCounter[2]);
                }
            }
        }
    }
 
    /// <summary>
    /// Queues one point: it bumps the slot's temp counter, with no upper limit checked here, and
    /// moves attributeNum by that tower type's fixed step. For example, a Cannon with damage 10
    /// reaches 11.3 after two presses on slot 2 (10 + 0.65 + 0.65).
    /// </summary>
    public void AddAttribute() {
        switch(towerType) {
            //Cannon
            case MainHandler.Tower.Cannon:
                if(attributeType == 1) {
                    // Counters are indexed attributeType - 1 and live on the UpgradeHandler, so
                    // the three rows of one panel share the same arrays.
                    upHandler.tempAttributeCounter[0]++;
                    attributeNum += 0.02f;
                } else if(attributeType == 2) {
                    upHandler.tempAttributeCounter[1]++;
                    attributeNum += 0.65f;
                } else if(attributeType == 3) {
                    upHandler.tempAttributeCounter[2]++;
                    attributeNum += 0.02f;
                }
                break;
            //Railgun
            case MainHandler.Tower.Railgun:
                if(attributeType == 1) {
                    upHandler.tempAttributeCounter[0]++;
                    attributeNum += 0.025f;
                } else if(attributeType == 2) {
                    upHandler.tempAttributeCounter[1]++;
                    attributeNum += 1.25f;
                } else if(attributeType == 3) {
                    upHandler.tempAttributeCounter[2]++;
                    attributeNum += 0.01f;
                }
                break;
            //Laser
            case MainHandler.Tower.Laser:
                if(attributeType == 1) {
                    upHandler.tempAttributeCounter[0]++;
                    attributeNum += 0.01f;
                } else if(attributeType == 2) {
                    upHandler.tempAttributeCounter[1]++;
                    attributeNum += 0.1f;
                } else if(attributeType == 3) {
                    upHandler.tempAttributeCounter[2]++;
                    attributeNum += 0.005f;
                }
                break;
            //Sonic
            case MainHandler.Tower.Sonic:
                if(attributeType == 1) {
                    upHandler.tempAttributeCounter[0]++;
                    attributeNum += 0.02f;
                } else if(attributeType == 2) {
                    upHandler.tempAttributeCounter[1]++;
                    // Sonic's slot 2 step is negative, so each point lowers slowPct; 0.5 becomes
                    // 0.4975 after one point, and SubtractAttribute adds the same 0.0025 back.
                    attributeNum += -0.0025f;
                } else if(attributeType == 3) {
                    upHandler.tempAttributeCounter[2]++;
                    attributeNum += 0.5f;
                }
                break;
        }
        // Cost is recomputed on every change, with 1 after an addition and 2 before a removal.
        upHandler.CalculateCost(1, attributeType - 1);
    }
 
    /// <summary>
    /// Undoes one queued point, but only when the slot's temp counter is above zero. At zero both
    /// the counter and attributeNum stay unchanged, so only steps that were queued can be taken
    /// back. The cost is recalculated first, even when nothing is removed.
    /// </summary>
    public void SubtractAttribute() {
        upHandler.CalculateCost(2, attributeType - 1);
        switch(towerType) {
            //Cannon
            case MainHandler.Tower.Cannon:
                // Each branch mirrors the matching AddAttribute step with the opposite sign, so an
                // add followed by a subtract returns attributeNum to its earlier value, apart from
                // float rounding.
                if(attributeType == 1) {
                    if(upHandler.tempAttributeCounter[0] > 0) {
                        upHandler.tempAttributeCounter[0]--;
                        attributeNum += -0.02f;
                    }
                } else if(attributeType == 2) {
                    if(upHandler.tempAttributeCounter[1] > 0) {
                        upHandler.tempAttributeCounter[1]--;
                        attributeNum += -0.65f;
                    }
                } else if(attributeType == 3) {
                    if(upHandler.tempAttributeCounter[2] > 0) {
                        upHandler.tempAttributeCounter[2]--;
                        attributeNum += -0.02f;
                    }
                }
                break;
            //Railgun
            case MainHandler.Tower.Railgun:
                if(attributeType == 1) {
                    if(upHandler.tempAttributeCounter[0] > 0) {
                        upHandler.tempAttributeCounter[0]--;
                        attributeNum += -0.025f;
                    }
                } else if(attributeType == 2) {
                    if(upHandler.tempAttributeCounter[1] > 0) {
                        upHandler.tempAttributeCounter[1]--;
                        attributeNum += -1.25f;
                    }
                } else if(attributeType == 3) {
                    if(upHandler.tempAttributeCounter[2] > 0) {
                        upHandler.tempAttributeCounter[2]--;
                        attributeNum += -0.01f;
                    }
                }
                break;
            //Laser
            case MainHandler.Tower.Laser:
                if(attributeType == 1) {
                    if(upHandler.tempAttributeCounter[0] > 0) {
                        upHandler.tempAttributeCounter[0]--;
                        attributeNum += -0.01f;
                    }
                } else if(attributeType == 2) {
                    if(upHandler.tempAttributeCounter[1] > 0) {
                        upHandler.tempAttributeCounter[1]--;
                        attributeNum += -0.1f;
                    }
                } else if(attributeType == 3) {
                    if(upHandler.tempAttributeCounter[2] > 0) {
                        upHandler.tempAttributeCounter[2]--;
                        attributeNum += -0.005f;
                    }
                }
                break;
            //Sonic
            case MainHandler.Tower.Sonic:
                if(attributeType == 1) {
                    if(upHandler.tempAttributeCounter[0] > 0) {
                        upHandler.tempAttributeCounter[0]--;
                        attributeNum += -0.02f;
                    }
                } else if(attributeType == 2) {
                    if(upHandler.tempAttributeCounter[1] > 0) {
                        upHandler.tempAttributeCounter[1]--;
                        attributeNum += 0.0025f;
                    }
                } else if(attributeType == 3) {
                    if(upHandler.tempAttributeCounter[2] > 0) {
                        upHandler.tempAttributeCounter[2]--;
                        attributeNum += -0.5f;
                    }
                }
                break;
        }
    }
 
    /// <summary>
    /// Reports whether this slot has at least one queued point. An attributeType outside 1 to 3
    /// falls through to false.
    /// </summary>
    public bool CheckAttribute() {
        if(attributeType == 1) {
            if(upHandler.tempAttributeCounter[0] <= 0) {
                return false;
            } else {
                return true;
            }
        } else if(attributeType == 2) {
            if(upHandler.tempAttributeCounter[1] <= 0) {
                return false;
            } else {
                return true;
            }
        } else if(attributeType == 3) {
            if(upHandler.tempAttributeCounter[2] <= 0) {
                return false;
            } else {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Commits the pending value. Slot 1 always writes range. Slots 2 and 3 write slowPct and
    /// slowSpread for Sonic, and damage and fireRate for every other type. The temp counters are
    /// not touched here.
    /// </summary>
    public void ConfirmAttribute() {
        if(towerHandler.type == MainHandler.Tower.Sonic) {
            if(attributeType == 1) {
                towerHandler.range = attributeNum;
            } else if(attributeType == 2) {
                towerHandler.slowPct = attributeNum;
            } else if(attributeType == 3) {
                towerHandler.slowSpread = attributeNum;
            }
        } else {
            if(attributeType == 1) {
                towerHandler.range = attributeNum;
            } else if(attributeType == 2) {
                towerHandler.damage = attributeNum;
            } else if(attributeType == 3) {
                towerHandler.fireRate = attributeNum;
            }
        }
        
    }
 
    /// <summary>
    /// Binds the row to a tower and seeds the pending value from its live stat. The TowerHandler is
    /// looked up on _tower or its parents. This must run before AddAttribute, SubtractAttribute,
    /// ConfirmAttribute or ResetAttribute, all of which need towerHandler.
    /// </summary>
    public void SetTower(GameObject _tower) {
        tower = _tower;
        towerHandler = _tower.GetComponentInParent<TowerHandler>();
        towerType = towerHandler.type;
        // Cannon, Railgun and Laser read the same three fields; only Sonic reads slowPct and
        // slowSpread for slots 2 and 3, matching the mapping used by ConfirmAttribute and
        // ResetAttribute.
        if(towerType == MainHandler.Tower.Cannon) {
            if(attributeType == 1) {
                attributeNum = towerHandler.range;
            } else if(attributeType == 2) {
                attributeNum = towerHandler.damage;
            } else if(attributeType == 3) {
                attributeNum = towerHandler.fireRate;
            }
        } else if(towerType == MainHandler.Tower.Railgun) {
            if(attributeType == 1) {
                attributeNum = towerHandler.range;
            } else if(attributeType == 2) {
                attributeNum = towerHandler.damage;
            } else if(attributeType == 3) {
                attributeNum = towerHandler.fireRate;
            }
        } else if(towerType == MainHandler.Tower.Laser) {
            if(attributeType == 1) {
                attributeNum = towerHandler.range;
            } else if(attributeType == 2) {
                attributeNum = towerHandler.damage;
            } else if(attributeType == 3) {
                attributeNum = towerHandler.fireRate;
            }
        } else if(towerType == MainHandler.Tower.Sonic) {
            if(attributeType == 1) {
                attributeNum = towerHandler.range;
            } else if(attributeType == 2) {
                attributeNum = towerHandler.slowPct;
            } else if(attributeType == 3) {
                attributeNum = towerHandler.slowSpread;
            }
        }
    }
 
    /// <summary>
    /// Drops the pending value by re-reading the tower's live stat, with the same slot-to-field
    /// mapping as ConfirmAttribute. The temp counters are left as they are.
    /// </summary>
    public void ResetAttribute() {
        if(towerHandler.type == MainHandler.Tower.Sonic) {
            if(attributeType == 1) {
                attributeNum = towerHandler.range;
            } else if(attributeType == 2) {
                attributeNum = towerHandler.slowPct;
            } else if(attributeType == 3) {
                attributeNum = towerHandler.slowSpread;
            }
        } else {
            if(attributeType == 1) {
                attributeNum = towerHandler.range;
            } else if(attributeType == 2) {
                attributeNum = towerHandler.damage;
            } else if(attributeType == 3) {
                attributeNum = towerHandler.fireRate;
            }
        }
    }
 
    /// <summary>
    /// Supplies the UpgradeHandler whose tempAttributeCounter and CalculateCost this row uses;
    /// Update, AddAttribute, SubtractAttribute and CheckAttribute all dereference it.
    /// </summary>
    public void SetUpHandler(UpgradeHandler _upHandler) {
        upHandler = _upHandler;
    }
}
