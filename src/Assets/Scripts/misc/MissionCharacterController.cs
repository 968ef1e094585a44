/*
 * Describes a quest character and shows it on one prefab instance, reached through the static
 * Inst. Show does nothing when neither the character's text form nor the override effect changed.
 * Otherwise it reloads the sprite only when the file differs, splits the effect string on '|' into
 * currentEffectParams, and activates only the direct children named after the effect, "image" and
 * "shadow". The fire effect reads currentEffectParams when it is enabled, which works because the
 * params are set before the children are activated. Init must run before Inst is used. Hide
 * forgets the character, so the next Show always redraws.
 */
using System;
using UnityEngine;

public class MissionCharacter
{
    public string Name;
    public string File;
    public string Effect;
    public bool LoadFromStreamingAssets;


    public MissionCharacter()
    {
    }
    
    public MissionCharacter(string a_name, string a_file, string a_effect, bool a_loadFromStreamingAssets)
    {
        Name = a_name;
        File = a_file;
        Effect = a_effect;
        LoadFromStreamingAssets = a_loadFromStreamingAssets;
    }

    public MissionCharacter Clone()
    {
        return new MissionCharacter(Name,File,Effect,LoadFromStreamingAssets);
    }

    public override string ToString()
    {
        // Show compares characters through this string, which leaves out LoadFromStreamingAssets.
        return Name + "|" + File + "|" + Effect;
    }
}

/**
 * Handles the missioncharacter prefab.
 *
 */
public class MissionCharacterController : MonoBehaviour
{
    public static MissionCharacterController Inst;
    /// <summary>
    /// The active effect string split on '|'. Index 0 names the effect child, and later entries are
    /// arguments, such as the fire effect's coordinates.
    /// </summary>
    public string[] currentEffectParams;

    public SpriteRenderer Shadow;
    public SpriteRenderer CharacterImage;
    
    private string _currentImageFile;
    
    private MissionCharacter  _previousCharacter;
    private string _previousOverrideEffect;
    
    
    public void Init()
    {
        Inst = this;
        gameObject.SetActive(false);
    }

    public void Show(MissionCharacter mc, string a_overrideEffect)
    {
        bool isNewCharacter;
        if (_previousCharacter == null)
        {
            isNewCharacter = true;
        }
        else
        {
            isNewCharacter = _previousCharacter.ToString() != mc.ToString();
        }

        bool isNewOverrideEffect = _previousOverrideEffect != a_overrideEffect;
        
        if(!isNewCharacter && !isNewOverrideEffect)
            return;
        
        _previousCharacter = mc;
        _previousOverrideEffect = a_overrideEffect;


        if (mc.File != _currentImageFile)
        {
            _currentImageFile = mc.File;
            CharacterImage.sprite = StreamingAssetLoader.Inst().LoadSprite_Sync("questcharacters/" + mc.File, new Vector2(0.5f, 0), false, mc.LoadFromStreamingAssets);
        }

        string effectName=mc.Effect;
        if (a_overrideEffect != null && a_overrideEffect != string.Empty)
        {
            effectName = a_overrideEffect;
        }

        // Example: "effectA|0.5|-1" gives the effect name "effectA" and the parameters "0.5" and
        // "-1".
        currentEffectParams = effectName.Split('|');
        if (currentEffectParams.Length > 0)
        {
            effectName = currentEffectParams[0];
        }
        
        
        Transform[] childTransforms= gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform ct in childTransforms)
        {
            if (ct.parent == transform)
            {
                //Hide everything except for character's effect, image and shadow
                if (ct.name == effectName || ct.name == "image" || ct.name == "shadow")
                {
                    //Hack so clones effects are reloaded
                    if (isNewCharacter && !isNewOverrideEffect)
                    {
                        // Turning a child off and then on fires OnDisable and OnEnable again, so
                        // an effect already showing re-copies the new character's image sprite.
                        ct.gameObject.SetActive(false);
                    }

                    ct.gameObject.SetActive(true);
                }
                else
                {
                    ct.gameObject.SetActive(false);
                }
            }
        }

        // Shadow scale = character texture width × image x scale ÷ shadow texture width. For
        // example, 400 px at scale 0.5 over a 100 px shadow gives 2.
        var character_width = CharacterImage.sprite.texture.width * CharacterImage.transform.localScale.x;
        var shadow_width = Shadow.sprite.texture.width;
        var shadow_scale = character_width / shadow_width;
        Shadow.transform.localScale = new Vector3(shadow_scale,shadow_scale,shadow_scale);
        
        
        gameObject.SetActive(true);
    }

    internal void Hide()
    {
        _previousCharacter = null;
        gameObject.SetActive(false);
    }
}
