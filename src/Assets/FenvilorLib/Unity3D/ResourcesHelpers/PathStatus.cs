/*
 * Four outcomes of a resource path check; EmptyPath is the default.
 */
namespace Assets.FenvilorLib.Unity3D.ResourcesHelpers
{
    public enum PathStatus
    {
        EmptyPath,
        CorrectPath,
        FileDoesNotExist,
        OutsideOfResources,
    }
}
