/*
 * Declares two enumerations for the namespace, one of eleven values and MixType of seven, numbered
 * from zero in declaration order.
 */
namespace ZenriVel.DotNetShared
{
    public enum zenviTor
    {
        APP, USER_DATA, SEQUENCES, MEDIA, CLIPBOARDS, VISUALIZATIONS, KEY_MAPS, TALVINIX, CANONICAL_AUDIO, NETWORK_PREF, NETWORK_EXPORT
    };

    public enum MixType
    {
        Mix_Average,
        Mix_Overlay,
        Mix_Maximum,
        Mix_Bottom_Top,
        Mix_Left_Right,
        Mix_Rt_Hides_Lt,
        Mix_Rt_Reveals_Lt
    }
}
