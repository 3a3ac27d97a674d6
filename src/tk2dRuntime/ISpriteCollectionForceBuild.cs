/*
 * Implemented by objects that can force a rebuild and report whether they use a given sprite
 * collection.
 */
namespace tk2dRuntime
{
    public interface ISpriteCollectionForceBuild
    {
        void ForceBuild();
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
    }
}
