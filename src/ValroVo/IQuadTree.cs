/*
 * Lets an object report its 2D position through one method.
 */
using UnityEngine;

namespace ValroVo
{
    public interface IQuadTree
    {
        Vector2 GetPosition();
    }
}
