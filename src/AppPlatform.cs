/*
 * Declares an enumeration with two values, Navisworks and Revit.
 */
namespace Tallenex.InfiniSync.Core
{
    public enum AppPlatform
    { Navisworks, Revit }
}
