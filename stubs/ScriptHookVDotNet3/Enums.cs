// Stand-in for ScriptHookVDotNet 3 (GTA enums): the members src names, and the few the stand-ins use
// themselves (BlipSprite.Standard for a new blip, VehicleSeat.None, Gender.Female, Bone.SkelHead,
// TaskThreatResponseFlags.None). Values are this stub's own, except Bone.SkelHead: it keeps 31086 because
// the mod asks for the head bone by that number. Formation keeps all four members because src picks one
// at random from Enum.GetValues. Numbers the mod casts without naming a member (BlipColor 50, 51, 58,
// BlipSprite 326, 434, 458, 484, TaskThreatResponseFlags 16, VehicleDrivingFlags 6, 2883621) need no
// member. FiringPattern and Control have none: src only names the types.
using System;

namespace GTA
{
    public enum BlipColor { Red = 1, Yellow = 5 }

    public enum BlipSprite { Standard = 1 }

    public enum VehicleSeat { None = -3, Driver = -1, RightFront = 0, LeftRear = 1, RightRear = 2 }

    public enum ExplosionType { PlaneRocket = 9 }

    public enum Gender { Male, Female }

    public enum VehicleColor { MatteBlack = 12, PureGold = 158 }

    public enum Bone { SkelHead = 31086, IK_R_Hand = 6286 }

    public enum MarkerType { UpsideDownCone = 0 }

    public enum Formation { Default = 0, Circle1 = 1, Circle2 = 2, Line = 3 }

    public enum FiringPattern : uint { }

    public enum Control { }

    public enum TaskCombatFlags { None = 0 }

    public enum TaskThreatResponseFlags { None = 0 }

    public enum WeaponComponentHash : uint { AtArAfGrip = 0x15E25BAFU, AtArFlsh = 0xE5102640U, AtPiFlsh = 0x95BDDE17U, AtPiSupp = 0xE888439DU, AtScopeMacro02 = 0xA37B4DD9U, AtScopeMedium = 0x1A394FAEU, AtSrSupp = 0x49B4261BU }

    [Flags]
    public enum AnimationFlags { StayInEndFrame = 2, UpperBodyOnly = 16, AllowRotation = 32 }

    [Flags]
    public enum VehicleDrivingFlags : uint
    {
        StopForVehicles = 1,
        StopForPeds = 2,
        SwerveAroundAllVehicles = 4,
        SteerAroundStationaryVehicles = 8,
        SteerAroundPeds = 16,
        SteerAroundObjects = 32,
        StopAtTrafficLights = 128,
        GoOffRoadWhenAvoiding = 256,
        AvoidVehicles = 512,
        AvoidPeds = 1024,
        AvoidObjects = 2048,
        AvoidEmptyVehicles = 4096,
        ChangeLanesAroundObstructions = 8192,
        UseSwitchedOffNodes = 16384,
        UseShortCutLinks = 32768,
        YieldToPeds = 65536,
        UseBlinkers = 131072,
        FollowTraffic = StopForVehicles | StopForPeds | SteerAroundStationaryVehicles | StopAtTrafficLights,
    }
}

namespace GTA.NaturalMotion
{
    /// <summary>Only so that src's "using GTA.NaturalMotion;" resolves; src calls nothing in it.</summary>
    public static class Euphoria { }
}
