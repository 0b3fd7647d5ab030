/*
 * Drives a fighter ship's AI and keeps class-wide bookkeeping of which of five bot slots each
 * client connection holds. Init caches the SpaceShipFighter and AIExtension components, records
 * the home point and patrol radius, and enters patrol. After that, every LateUpdate first runs the
 * state machine in AIProcess, which steers the ship, and then CalculateFireRange, which fires or
 * backs off using the destination that AIProcess has just refreshed. Outside code moves a
 * patrolling ship into attack through ActivateTrigger. The static ship configuration arrays are
 * parsed from embedded JSON when the class's static fields are initialized, and the slot methods
 * share the static botEmployment array.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;

public class AIShipFighter : MonoBehaviour {

    public static int[] botEmployment = new int[5];                                     // 0 - free; > 0 - client slot

    /// <summary>
    /// In patrol the bot wanders around initPosition, in attack it steers straight at target, and
    /// in changeOfPosition it flies to a random point near initPosition until the target is at
    /// least maxFireRange away.
    /// </summary>
    public enum AIState { patrol, attack, changeOfPosition }
    /// <summary>
    /// Some code writes this field directly, and doing so skips the State setter, so no new random
    /// point is chosen and the throttle is not touched.
    /// </summary>
    public AIState state;

    public static Hashtable bots = new Hashtable();

    /// <summary>
    /// LitJson parses this during static initialization, so a malformed literal would make the
    /// class's type initializer throw and break every use of AIShipFighter. Each of the five rank
    /// arrays holds five entries, some of them repeated, which is the same count as botNames and
    /// botEmployment.
    /// </summary>
    public static HttpShipset[] firstRankShipConfig = JsonMapper.ToObject<HttpShipset[]>(@"[
                {
              ""_id"" : ""585ff1762891a5125e3347d5"",
              ""shipId"" : ""57c2bc50555c3588345afd9d"",
              ""name"" : ""shipset2"",
              ""active"" : true,
              ""characterId"" : ""bot"",
              ""__v"" : 3,
              ""subsystems"" : [
              ""57c4414e0744f29c21d6fa73"",
              ""57c443770744f29c21d6fa77"",
              ""57a712bf4c3bbe3c24f539e8""
              ],
              ""weapons"" : [
                ""57c4338e2dd1540c24d30e6c""
              ]
            },
            {
              ""_id"" : ""585ff1762891a5125e3347d5"",
              ""shipId"" : ""57c2bc50555c3588345afd9d"",
              ""name"" : ""shipset2"",
              ""active"" : true,
              ""characterId"" : ""bot"",
              ""__v"" : 3,
              ""subsystems"" : [
              ""57c4414e0744f29c21d6fa73"",
              ""57c443770744f29c21d6fa77"",
              ""57a712bf4c3bbe3c24f539e8""
              ],
              ""weapons"" : [
                ""57c4338e2dd1540c24d30e6c""
              ]
            },
            {
              ""_id"" : ""584e7afdc6f3b108b6208ec1"",
              ""shipId"" : ""57c2b6cb555c3588345afd92"",
              ""name"" : ""shipset3"",
              ""active"" : true,
              ""characterId"" : ""bot"",
              ""__v"" : 69,
              ""subsystems"" : [
              ""57c4414e0744f29c21d6fa73"",
              ""57c443770744f29c21d6fa77""
              ],
              ""weapons"" : [
                ""57c4324d2dd1540c24d30e57""
              ]
            },
            {
              ""_id"" : ""584e7afdc6f3b108b6208ec1"",
              ""shipId"" : ""57c2b6cb555c3588345afd92"",
              ""name"" : ""shipset3"",
              ""active"" : true,
              ""characterId"" : ""bot"",
              ""__v"" : 69,
              ""subsystems"" : [
              ""57c4414e0744f29c21d6fa73"",
              ""57c443770744f29c21d6fa77""
              ],
              ""weapons"" : [
                ""57c4324d2dd1540c24d30e57""
              ]
            },
            {
              ""_id"" : ""584e7afdc6f3b108b6208ec1"",
              ""shipId"" : ""57c2b6cb555c3588345afd92"",
              ""name"" : ""shipset3"",
              ""active"" : true,
              ""characterId"" : ""bot"",
              ""__v"" : 69,
              ""subsystems"" : [
              ""57c4414e0744f29c21d6fa73"",
              ""57c443770744f29c21d6fa77""
              ],
              ""weapons"" : [
                ""57c4324d2dd1540c24d30e57""
              ]
}            ]");

    /// <summary>
    /// Same five-entry layout as firstRankShipConfig, parsed at the same time.
    /// </summary>
    public static HttpShipset[] secondRankShipConfig = JsonMapper.ToObject<HttpShipset[]>(@"[
{
  ""_id"" : ""58762b270c64545c8ade7fb6"",
  ""shipId"" : ""58d7622aa778582020d55e5d"",
  ""name"" : ""shipsetade7fb6"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 9,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58db9c12fdb2aaf824341186"",
    ""58db9c12fdb2aaf824341186""
  ]
},
{
  ""_id"" : ""58762b270c64545c8ade7fb6"",
  ""shipId"" : ""58d7622aa778582020d55e5d"",
  ""name"" : ""shipsetade7fb6"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 9,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58db9c12fdb2aaf824341186"",
    ""58db9c12fdb2aaf824341186""
  ]
},
{
  ""_id"" : ""587624940c64545c8ade7d64"",
  ""shipId"" : ""57c2b74a555c3588345afd94"",
  ""name"" : ""shipsetade7d64"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 7,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""57c433eb2dd1540c24d30e6d"",
    ""57c433eb2dd1540c24d30e6d""
  ]
},
{
  ""_id"" : ""587624940c64545c8ade7d64"",
  ""shipId"" : ""57c2b74a555c3588345afd94"",
  ""name"" : ""shipsetade7d64"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 7,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""57c433eb2dd1540c24d30e6d"",
    ""57c433eb2dd1540c24d30e6d""
  ]
},
{
  ""_id"" : ""58721dfc5b6be95b87924992"",
  ""shipId"" : ""57c312f82dd1540c24d30df0"",
  ""name"" : ""shipset7924992"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 3,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""57c433eb2dd1540c24d30e6d""
  ]
}
]");

    public static HttpShipset[] thirdRankShipConfig = JsonMapper.ToObject<HttpShipset[]>(@"[
{
  ""_id"" : ""58d8f8b554c0765810c5fbec"",
  ""shipId"" : ""57c2b796555c3588345afd95"",
  ""name"" : ""shipset0c5fbec"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58de4f80fdb2aaf82434122f"",
    ""58de4f80fdb2aaf82434122f""
  ]
},
{
  ""_id"" : ""58d8f8b554c0765810c5fbec"",
  ""shipId"" : ""57c2b796555c3588345afd95"",
  ""name"" : ""shipset0c5fbec"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58de4f80fdb2aaf82434122f"",
    ""58de4f80fdb2aaf82434122f""
  ]
},
{
  ""_id"" : ""58d8d41654c0765810c5fbe6"",
  ""shipId"" : ""58d8d19254c0765810c5fbda"",
  ""name"" : ""shipset0c5fbe6"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58de37a0fdb2aaf82434121e"",
    ""58de37a0fdb2aaf82434121e""
  ]
},
{
  ""_id"" : ""58d8d41654c0765810c5fbe6"",
  ""shipId"" : ""58d8d19254c0765810c5fbda"",
  ""name"" : ""shipset0c5fbe6"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58de37a0fdb2aaf82434121e"",
    ""58de37a0fdb2aaf82434121e""
  ]
},
{
  ""_id"" : ""587652f90c64545c8ade9158"",
  ""shipId"" : ""57c31ada2dd1540c24d30e00"",
  ""name"" : ""shipsetade9158"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 3,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""57c4346d2dd1540c24d30e6e"",
    ""57c4346d2dd1540c24d30e6e""
  ]
}
]");

    public static HttpShipset[] fourthRankShipConfig = JsonMapper.ToObject<HttpShipset[]>(@"[
{
  ""_id"" : ""58d9184954c0765810c5fc11"",
  ""shipId"" : ""58d9181654c0765810c5fc10"",
  ""name"" : ""shipset0c5fc11"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58de6bf4fdb2aaf82434124e"",
    ""58de6bf4fdb2aaf82434124e""
  ]
},
{
  ""_id"" : ""58d9184954c0765810c5fc11"",
  ""shipId"" : ""58d9181654c0765810c5fc10"",
  ""name"" : ""shipset0c5fc11"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58de6bf4fdb2aaf82434124e"",
    ""58de6bf4fdb2aaf82434124e""
  ]
},
{
  ""_id"" : ""58d9116e54c0765810c5fc03"",
  ""shipId"" : ""57c2b70a555c3588345afd93"",
  ""name"" : ""shipset0c5fc03"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""57c3d6cc2dd1540c24d30e44"",
    ""57c3d6cc2dd1540c24d30e44""
  ]
},
{
  ""_id"" : ""58d9116e54c0765810c5fc03"",
  ""shipId"" : ""57c2b70a555c3588345afd93"",
  ""name"" : ""shipset0c5fc03"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""57c3d6cc2dd1540c24d30e44"",
    ""57c3d6cc2dd1540c24d30e44""
  ]
},
{
  ""_id"" : ""58d9072a54c0765810c5fc01"",
  ""shipId"" : ""58d906bb54c0765810c5fbff"",
  ""name"" : ""shipset0c5fc01"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58de62f8fdb2aaf824341245"",
    ""58de62f8fdb2aaf824341245""
  ]
}
]");

    public static HttpShipset[] fifthRankShipConfig = JsonMapper.ToObject<HttpShipset[]>(@"[
{
  ""_id"" : ""58d93aa954c0765810c5fc42"",
  ""shipId"" : ""58d9399054c0765810c5fc3e"",
  ""name"" : ""shipset0c5fc42"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4433c0744f29c21d6fa76"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58dfc7b8fdb2aaf82434129b"",
    ""58dfc7b8fdb2aaf82434129b""
  ]
},
{
  ""_id"" : ""58d93aa954c0765810c5fc42"",
  ""shipId"" : ""58d9399054c0765810c5fc3e"",
  ""name"" : ""shipset0c5fc42"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4433c0744f29c21d6fa76"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58dfc7b8fdb2aaf82434129b"",
    ""58dfc7b8fdb2aaf82434129b""
  ]
},
{
  ""_id"" : ""58d93a6054c0765810c5fc41"",
  ""shipId"" : ""58d9395954c0765810c5fc3d"",
  ""name"" : ""shipset0c5fc41"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57f349ffbcb15260cfd1c321"",
    ""57f349ffbcb15260cfd1c321"",
    ""57f33ef6bcb15260cfd1c1fc""
  ],
  ""weapons"" : [
    ""58dfadb4fdb2aaf824341280"",
    ""58dfadb4fdb2aaf824341280""
  ]
},
{
  ""_id"" : ""58d93a6054c0765810c5fc41"",
  ""shipId"" : ""58d9395954c0765810c5fc3d"",
  ""name"" : ""shipset0c5fc41"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4414e0744f29c21d6fa73"",
    ""57c443770744f29c21d6fa77"",
    ""57f349ffbcb15260cfd1c321"",
    ""57f349ffbcb15260cfd1c321"",
    ""57f33ef6bcb15260cfd1c1fc""
  ],
  ""weapons"" : [
    ""58dfadb4fdb2aaf824341280"",
    ""58dfadb4fdb2aaf824341280""
  ]
},
{
  ""_id"" : ""58d93a0154c0765810c5fc40"",
  ""shipId"" : ""58d938ec54c0765810c5fc3b"",
  ""name"" : ""shipset0c5fc40"",
  ""active"" : true,
  ""characterId"" : ""bot"",
  ""__v"" : 1,
  ""subsystems"" : [
    ""57c4433c0744f29c21d6fa76"",
    ""57c443770744f29c21d6fa77"",
    ""57a712bf4c3bbe3c24f539e8"",
    ""57a712bf4c3bbe3c24f539e8""
  ],
  ""weapons"" : [
    ""58dfa9b8fdb2aaf824341277"",
    ""58dfa9b8fdb2aaf824341277""
  ]
}
]");

    /// <summary>
    /// There are five names, the same count as the slots in botEmployment.
    /// </summary>
    public static string[] botNames = { "bot-1", "bot-2", "bot-3", "bot-4", "bot-5" };   // Bot names

    /// <summary>
    /// Setting State always stores the value and sets full throttle, and for patrol and
    /// changeOfPosition it also picks a new random point. This uses spaceShip, so Init must have
    /// cached the ship first, or the setter throws a NullReferenceException.
    /// </summary>
    public AIState State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            switch (value)
            {
                case AIState.patrol:
                    {
                        // This builds a random point within patrolRange of initPosition from a
                        // normalized random direction times a factor in [-1, 1], which can flip
                        // the direction. For example, direction (0, 1, 0), factor -0.5 and
                        // patrolRange 200 give initPosition + (0, -100, 0). If the random vector
                        // is near zero, Unity's normalized returns the zero vector and the point
                        // is initPosition itself.
                        newPatrolDestination = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * UnityEngine.Random.Range(-1f, 1f) * patrolRange + initPosition;
                        spaceShip.SetThrottle(1f);
                        break;
                    }
                case AIState.changeOfPosition:
                    {
                        // This uses the same formula as the patrol point, so the retreat point
                        // lies around initPosition rather than around the ship or the target.
                        changePositionVector = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * UnityEngine.Random.Range(-1f, 1f) * patrolRange + initPosition;
                        spaceShip.SetThrottle(1f);
                        break;
                    }
                default:
                    {
                        spaceShip.SetThrottle(1f);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Firing happens only when the distance to the target is strictly between minFireRange and
    /// maxFireRange. At or below minFireRange the bot switches to changeOfPosition and stays there
    /// until the target is at least maxFireRange away.
    /// </summary>
    public float maxFireRange;
    public float minFireRange;
    public int group;
    /// <summary>
    /// Init fills this from the active components on this GameObject and its children, which
    /// replaces any value set in the Inspector.
    /// </summary>
    [HideInInspector]
    public AIExtension[] extensions;

    /// <summary>
    /// When true, ActivateTrigger never starts an attack.
    /// </summary>
    public bool passive = false;

    /// <summary>
    /// Only ActivateTrigger assigns this. If it becomes null, the attack and changeOfPosition
    /// branches drop back to patrol.
    /// </summary>
    private SpaceObject target;
    /// <summary>
    /// The attack branch of AIProcess copies the target position here each frame, and
    /// CalculateFireRange uses it for the aim angle, so it would lag a frame if AIProcess did not
    /// run first.
    /// </summary>
    private Vector3 destination;

    private Vector3 changePositionVector;

    private Vector3 newPatrolDestination;
    private Vector3 initPosition;
    private float patrolRange;

    private SpaceShipFighter spaceShip;

    /// <summary>
    /// Does nothing before Init has cached spaceShip. Otherwise it writes the damage to the charge
    /// of every weapon, skipping null weapons and weapons without a charge.
    /// </summary>
    public void SetChargeDamage(float damage) {
        if (spaceShip == null) return;
        foreach(Weapon w in spaceShip.weapons) {
            if (w == null || w.charge == null) continue;
            w.charge.damage = damage;
        }
    }

    /// <summary>
    /// There is no bounds check, so id must be 0 to 4 or the array access throws
    /// IndexOutOfRangeException. Any existing holder of the slot is overwritten.
    /// </summary>
    public static void SetBotEmployment(int id, int connectionId) {
        botEmployment[id] = connectionId;
    }

    /// <summary>
    /// Frees every slot held by the connection, not just the first one, so a connection that took
    /// several slots releases all of them.
    /// </summary>
    public static void ReleaseBotEmployment(int connectionId) {
        for (int i = 0; i < botEmployment.Length; i++) {
            if (botEmployment[i] == connectionId) {
                botEmployment[i] = 0;
            }
        }
    }

    /// <summary>
    /// Returns the first free slot (value 0) whose index has the same parity as connectionId, or -1
    /// if none exists. Connection ids of 5 or less always get -1. For example, id 7 is odd and
    /// checks slots 1 then 3, while id 8 checks 0, 2 and 4.
    /// </summary>
    public static int GetFreeBot(int connectionId) {
        if (connectionId > 5) {
            for (int i = 0; i < botEmployment.Length; i++) {
                var sameParity = false;
                if (connectionId % 2 == 0) {
                    sameParity = i % 2 == 0;
                } else {
                    sameParity = !(i % 2 == 0);
                }
                if (sameParity && botEmployment[i] == 0) {
                    return i;
                }
            }
            return -1;
        }
        return -1;
    }

    public static int botsCount;

    /// <summary>
    /// Must run before the first LateUpdate and before anything sets State, because both use
    /// spaceShip. Each extension gets the ship before the first patrol point is picked, and that
    /// point is picked by the State setter.
    /// </summary>
    public void Init(Vector3 pos, float range) {
        spaceShip = gameObject.GetComponent<SpaceShipFighter>();
        extensions = GetComponentsInChildren<AIExtension>();
        foreach (var extension in extensions) {
            extension.Init(spaceShip);
        }
        initPosition = pos;
        patrolRange = range;
        State = AIState.patrol;
    }

    /// <summary>
    /// Only a patrolling, non-passive bot reacts. A bot that is already attacking or repositioning
    /// keeps its current target instead of switching to the new initiator.
    /// </summary>
    public void ActivateTrigger(SpaceObject initiator) {
        if (state == AIState.patrol && !passive) {
            target = initiator;
            State = AIState.attack;
        }
    }

    /// <summary>
    /// For example, with minFireRange 100 and maxFireRange 500, a distance of 300 and an aim angle
    /// of 5 degrees fires weapon 0. A distance of 80 switches to changeOfPosition, and a distance
    /// of 600 does nothing.
    /// </summary>
    public void CalculateFireRange() {
        if ((State == AIState.attack) && (target != null)) {
            var dist = Vector3.Distance(transform.position, target.transform.position);
            if (dist < maxFireRange) {
                if (dist > minFireRange) {
                    // This is the angle between the direction from destination to the ship and the
                    // ship's world-space backward axis, which equals the angle between its forward
                    // axis and the direction to destination.
                    var angle = Vector3.Angle(transform.position - destination, transform.TransformDirection(Vector3.back)); // In degrees
                    // spaceShip.currentTarget is separate from target and is not set anywhere in
                    // this class.
                    if ((angle < 10) && spaceShip.currentTarget != null) spaceShip.ActivateWeapon(0);                         // Fire if the target within firerange
                }
                else
                    State = AIState.changeOfPosition;
            }
        }
    }

    void AIProcess() {
        switch (State) {
            case AIState.patrol:
                {
                    // Within 50 units of the patrol point, assigning patrol through the setter
                    // picks a new random point, so the bot keeps wandering.
                    if (Vector3.Distance(transform.position, newPatrolDestination) > 50f) {
                        Vector3 vectorToTarget = newPatrolDestination - transform.position;
                        spaceShip.SetDirection(vectorToTarget * 100f);
                        Debug.DrawLine(transform.position, newPatrolDestination, Color.green);
                    } else {
                        State = AIState.patrol;
                    }
                    break;
                }
            case AIState.attack: {
                    var vecTarget = transform.forward;
                    if (target != null) {
                        destination = target.transform.position;
                        vecTarget = destination - transform.position;
                        // Steers at the target's position as of this frame.
                        spaceShip.SetDirection(vecTarget * 100f);
                    } else {
                        // This writes the field directly and skips the setter, so patrol resumes
                        // toward the previous patrol point without choosing a new one or touching
                        // the throttle.
                        state = AIState.patrol;
                    }
                    break;
                }
            case AIState.changeOfPosition:
                {
                    if (target != null) {
                        var dist = Vector3.Distance(transform.position, target.transform.position);
                        // The bot keeps flying to the retreat point only while the target is
                        // within maxFireRange, and once the gap reaches maxFireRange it goes back
                        // to attack.
                        if (dist < maxFireRange) {
                            spaceShip.SetDirection((changePositionVector - transform.position) * 100f);
                        } else {
                            State = AIState.attack;
                        }
                    } else {
                        // As in the attack branch, this writes the field directly, so the previous
                        // patrol point is reused.
                        state = AIState.patrol;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Order matters, because AIProcess refreshes destination and may change the state before
    /// CalculateFireRange reads them in the same frame.
    /// </summary>
    void LateUpdate() {
        AIProcess();
        CalculateFireRange();
    }
}
