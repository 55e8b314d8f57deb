/*
 * Classifies the turn from one 2D vector to another as clockwise, counterclockwise or none, using
 * the sign of their negated cross product.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvnoVia
{
    public static class AlgebraUtils
    {
        public enum rot_dir_type
        {
            ROT_DIR_CW,
            ROT_DIR_CCW,
            ROT_DIR_NONE
        };

        public static AlgebraUtils.rot_dir_type FindRotDir(Vector2 fromVec, Vector2 toVec)
        {
            AlgebraUtils.rot_dir_type rotDir = AlgebraUtils.rot_dir_type.ROT_DIR_NONE;

            // Sign convention follows the inverse unit circle.
            float dot = -fromVec.x * toVec.y + fromVec.y * toVec.x;

            // Example: from (1,0) to (0,1) gives -1, so CCW. Parallel, opposite or zero vectors
            // give exactly 0 and stay NONE.
            if (dot < 0f)
            {
                rotDir = AlgebraUtils.rot_dir_type.ROT_DIR_CCW;
            }
            else
            {
                if (dot > 0f)
                {
                    rotDir = AlgebraUtils.rot_dir_type.ROT_DIR_CW;
                }
            }

            return rotDir;
        }
    }
}
