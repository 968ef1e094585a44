using UnityEngine;
using static Build;

static partial class Scenes
{
    static void MapScene()
    {
        var canvas = Common();
        WireAll();
    }
}
