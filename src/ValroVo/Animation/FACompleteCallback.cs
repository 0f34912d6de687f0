/*
 * Declares a void callback with no parameters for the animation namespace.
 */
using ValroVo.Timer;
using ValroVo.Utils;
using UnityEngine;

namespace ValroVo.Animation
{
    public delegate void FACompleteCallback();
}
