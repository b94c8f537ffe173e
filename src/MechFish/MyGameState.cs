/*
 * Holds one XNA StorageDevice in a single public field.
 */
using Microsoft.Xna.Framework.Storage;

namespace MechFish
{
    public class MyGameState
    {
        public StorageDevice Device;
    }
}
