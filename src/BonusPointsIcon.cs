/*
 * A clickable icon that shows a random sprite from GameLogic.BonusSprites, or none when that list
 * is empty, and updates its position every frame. On click it adds 50 bonus points, plays a sound,
 * spawns an effect and cleans itself up.
 */
using UnityEngine;

public class BonusPointsIcon : InteractiveIcon
{
    public const int Points = 50;

    private void Start()
    {
        Texture[] sprites = GameLogic.Current.BonusSprites;
        PrepareIcon(GameLogic.Current.BonusImage, sprites.Length > 0 ? sprites[Random.Range(0, sprites.Length)] : null);
        IconImage.gameObject.SetActive(true);
        IconImage.enabled = true;
    }

    private void Update()
    {
        UpdatePosition();
    }

    public override void OnClick()
    {
        GameLogic.Current.BonusPoints += Points;
        GameLogic.Current.PlaySound(GameLogic.Current.AudioBonus);
        Instantiate(GameLogic.Current.EffectBonus, transform.position, Quaternion.identity);
        CleanUp();
    }
}
