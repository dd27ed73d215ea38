/*
 * Picks one entry of Colors at random on Start, then on each Update pushes that entry's two colors
 * into every gradient material and the logo, and pushes the two static colors into the particle,
 * star and cache materials. ExecuteInEditMode makes Update run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Gatcha_Color : MonoBehaviour
{
    public Color StaticColor1, StaticColor2, Color1, Color2;


    public int RandomValue;

    public ColorElements[] Colors;

    public Material[] Materials, ParticlesMaterials;
    public Material Cache, Star, Grade, Logo;

    public Camera GatchaCamera;


    private void Start()
    {
        RandomColor();
    }

    private void RandomColor()
    {
        // The int overload of Random.Range excludes its upper bound, so the index falls in
        // 0..Length-1.
        RandomValue = Random.Range(0, Colors.Length);
    }

    private void Update()
    {
        Color1 = Colors[RandomValue].Color1;
        Color2 = Colors[RandomValue].Color2;

        for (int i = 0; i < Materials.Length; i++)
        {
            Materials[i].SetColor("_Color1", Color1);
            Materials[i].SetColor("_Color2", Color2);
        }
        Logo.SetColor("_Color1", Color1);
        Logo.SetColor("_Color2", Color2);

        for (int i = 0; i < ParticlesMaterials.Length; i++)
        {
            ParticlesMaterials[i].SetColor("_Color", StaticColor1);
        }

        Star.SetColor("_Color1", StaticColor1);
        Cache.SetColor("_Color1", StaticColor2);

    }
}
