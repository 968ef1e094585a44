using UnityEngine;
using static Build;

static partial class Scenes
{
    static void GameScene()
    {
        var canvas = Common();
        WireAll();
    }
}
