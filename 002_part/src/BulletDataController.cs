using System;
using CodeStage.AntiCheat.ObscuredTypes;

// What one shot or one melee swing carries to the character or zombie it hits.
public class BulletDataController : Singleton<BulletDataController>
{
    [Serializable]
    public class BulletData
    {
        public ObscuredString PlayerShotID = string.Empty;
        public int PlayerTeam;
        public float Damage;
        public float Critical;
        public float Accuracy;
        public float RandomNumberForCritical;
        public float RandomNumberForDodge;
        public bool PlayHitAnimationWhenHit;
    }
}
