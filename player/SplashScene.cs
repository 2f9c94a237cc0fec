// The first scene, built in code as Unity would load it: a camera and the Preloader logo.
using UnityEngine;

/// <summary>
/// Builds the splash scene: "Main Camera" and the "Preloader" object with its SpriteRenderer.
/// Preloader fades the logo, then asks for the "loading" scene (GameScene).
/// </summary>
public static class SplashScene
{
    public static void Build()
    {
        SceneKit.BeginScene();

        GameObject cam = SceneKit.Root("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";

        // RequireComponent(SpriteRenderer): added before Preloader. makeInIndia stays empty (art is blank).
        SceneKit.Root("Preloader", typeof(SpriteRenderer), typeof(Preloader));

        SceneKit.ActivateRoots();
    }
}
