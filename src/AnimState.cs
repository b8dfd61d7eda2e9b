/// <summary>
/// Holds string (ID) data for characters and weapons
/// </summary>
public struct AnimState
{
    // Generic state for initial setup
    public const string Default = " ";

    /// <summary>
    /// Weapon identifiers; each constant's string is spelled exactly like its name, so code that
    /// compares these strings matches on the value, and renaming a constant alone does not change
    /// what it matches.
    /// </summary>
    public struct Weapon
    {
        /// <summary>
        /// Default is a single space here and in every other group, so an unset state is a
        /// non-empty string that still differs from every real identifier.
        /// </summary>
        public const string Default = " ";
        public const string ak47 = "ak47";
        public const string m9 = "m9"; //editor only (keyboard shortcut key 9)
        public const string spas = "spas";
        public const string m16 = "m16";
        public const string m249 = "m249";
        public const string mk11 = "mk11";
        public const string mp5 = "mp5"; //editor only (keyboard shortcut key 5)
        public const string bazooka = "bazooka";
        public const string grenade = "grenade";
        public const string minigun = "minigun"; //editor only
        public const string m9_de = "m9_de"; //editor only
        public const string dao12 = "dao12";
        public const string f2000 = "f2000";
        public const string p90 = "p90";
        public const string uts15 = "uts15";
        public const string pkm = "pkm";
        public const string glock = "glock";
        public const string dual_guns = "dual_guns";
        public const string baseball = "baseball";


		//weapons for challenge trial
		public const string fal = "fal";
		/// <summary>
		/// The challenge-trial weapons continue the same pattern, each value equal to its
		/// constant's name.
		/// </summary>
		public const string hkg36 = "hkg36";
		public const string magnum = "magnum";
		public const string pp2000 = "pp2000";
		public const string ump = "ump";
		public const string uzi = "uzi";
		public const string aug = "aug";
		public const string krissVector = "krissVector";
		public const string mg3 = "mg3";
		public const string scar = "scar";
		public const string tavor = "tavor";
		public const string usas12 = "usas12";
	}

    /// <summary>
    /// Character kinds; the comparison is on case-sensitive strings, so "bigBoss", "femaleBoss" and
    /// "newBoss" are three separate kinds.
    /// </summary>
    public struct Kind
    {
        public const string Default = " ";
        public const string armored = "armored";
        public const string normal = "normal";
        public const string hostage = "hostage";
        public const string bigBoss = "bigBoss";
        public const string femaleBoss = "femaleBoss";
        public const string dog = "dog";
        public const string newBoss = "newBoss";
    }

    /// <summary>
    /// Actions; idle here is the same string as Moving.idle, so a value on its own does not tell
    /// which group it came from.
    /// </summary>
    public struct Action
    {
        public const string Default = " ";
        public const string idle = "idle";
        public const string reload = "reload";
        public const string shoot = "shoot";
        public const string throwItem = "throwItem";
        public const string showWeapon = "showWeapon";
        public const string hideWeapon = "hideWeapon";
        public const string lans = "lans"; //used by the Soldier at the debug edit room (knife) 
        public const string meele = "meele"; //kick
        public const string taunt = "taunt";
        public const string useSyringe = "useSyringe"; //heal
        public const string useKnife = "useKnife"; //enemy
    }

    /// <summary>
    /// Movement states; each value is a separate string, and "idle" is shared with Action, so
    /// callers must know which group they are reading.
    /// </summary>
    public struct Moving
    {
        public const string Default = " ";
        public const string idle = "idle";
        public const string spin = "spin";
        public const string strafe = "strafe";
        public const string walk = "walk";
        public const string run = "run";
        public const string fall = "fall";
        public const string land = "land"; // 1h
        public const string die = "die";
        public const string lieDown = "lieDown"; //for 1h soldier
        public const string standUp = "standUp"; //for 1h soldier
        public const string jumpUp = "jumpUp";
        public const string slideOver = "slideOver";
    }

    /// <summary>
    /// Posture keeps "stand"/"crouch" and "standing"/"crouching" as four different strings; a check
    /// against one form does not match the other.
    /// </summary>
    public struct Posture
    {
        public const string Default = " ";
        public const string crouch = "crouch";
        public const string stand = "stand";
        public const string standing = "standing";
        public const string crouching = "crouching";
        public const string lie = "lie"; // 1GirlShotgun
    }

    /// <summary>
    /// Direction names as strings, separate from the numeric AnimationOrTween.Direction enum.
    /// </summary>
    public struct Direction
    {
        public const string Default = " ";
        public const string left = "left";
        public const string right = "right";
        public const string back = "back";
        public const string forward = "forward";
    }
}
