/*
 * Shows a profile picture for either the user or a friend on this object. Init stores the social
 * id and a User or Friend tag, hides the matching default placeholder and asks the social helper
 * for the picture. When the texture arrives, the callback reads the stored tag to pick the id and
 * child path, then builds a sprite under that child. Init must run first, since the callback
 * relies on the fields it sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserIndicator : MonoBehaviour 
{
    public enum IndicatorType
    {
        User,
        Friend,
        DefaultUserIndicator,
        DefaultFriendIndicator,
    }

    public Material IndicatorMask;
    string friendId; 
    string userSocialId;
    string indicatorName;
    /// <summary>
    /// Maps each type to a child path below this transform, looked up with FindChild.
    /// </summary>
    Dictionary<IndicatorType, string> indicators = new Dictionary<IndicatorType, string>()
    {
        {IndicatorType.User, "Anim/bg/imageHolder"},
        {IndicatorType.Friend, "Anim/frame"},
        {IndicatorType.DefaultUserIndicator, "Anim/bg/default"},
        {IndicatorType.DefaultFriendIndicator, "Anim/frame/bg"}
    };

	/// <summary>
	/// Any type other than User, including both default types, takes the friend branch.
	/// </summary>
	public void Init (string socialId, IndicatorType type)
	{
        if (type == IndicatorType.User)
        {
            userSocialId = socialId;
            indicatorName = "User";
            CYROTO.SocialHelper.GetProfilePictureBySocialId(userSocialId, loadTextureCallback);
            disableDefaultPicture(IndicatorType.User);
        }
        else
        {
            friendId = socialId;
            indicatorName = "Friend";
            CYROTO.SocialHelper.GetProfilePictureBySocialId(friendId, loadTextureCallback);
            disableDefaultPicture(IndicatorType.Friend);
        }
	}

    /// <summary>
    /// Brings back the user placeholder and hides the user picture holder.
    /// </summary>
    public void enableDefaultPictureForUserIndicator()
    {
        transform.FindChild(indicators[IndicatorType.DefaultUserIndicator]).gameObject.SetActive(true); 
        transform.FindChild(indicators[IndicatorType.User]).gameObject.SetActive(false);
    }

    IndicatorType checkIndicatorType()
    {
        // Anything but "User", including null before Init, is treated as Friend.
        if(indicatorName == "User")
        {
            return IndicatorType.User;
        }
        else
        {
            return IndicatorType.Friend;
        }
    }

    void loadTextureCallback(Texture texture)
    {
        string nameOfPrefab,nameOfComp;
        string idOfReferal = string.Empty;
        if (checkIndicatorType() == IndicatorType.User)
        {
            idOfReferal = userSocialId;
            nameOfPrefab = "userImage"; 
            nameOfComp = indicators[IndicatorType.User];
        }
        else
        {
            idOfReferal = friendId;
            nameOfPrefab = "friendImage"; 
            nameOfComp = indicators[IndicatorType.Friend];
        }

        GameObject textureObject = new GameObject(nameOfPrefab + idOfReferal);
        SpriteRenderer spriteRenderer = textureObject.AddComponent<SpriteRenderer>();
        // Uses the whole texture, pivots at its centre and maps 1 pixel to 1 unit.
        spriteRenderer.sprite = Sprite.Create(texture as Texture2D, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1);
        spriteRenderer.sprite.name = nameOfPrefab + idOfReferal;
        spriteRenderer.material = IndicatorMask;
        // Makes the sprite one unit tall: a 128-pixel-high texture is 128 units tall, so scaling
        // by 1/128 gives 1 unit, with width following the aspect ratio.
        textureObject.transform.localScale = Vector3.one / (float)texture.height;
        textureObject.transform.parent = transform.FindChild(nameOfComp);
        // Setting the parent keeps the world pose, so position and rotation are reset to the
        // holder's origin.
        textureObject.transform.localPosition = Vector3.zero;
        textureObject.transform.localRotation = Quaternion.identity;
    }

    void disableDefaultPicture(IndicatorType type)
    {
        if(type == IndicatorType.User)
            transform.FindChild(indicators[IndicatorType.DefaultUserIndicator]).gameObject.SetActive(false);
        else
            transform.FindChild(indicators[IndicatorType.DefaultFriendIndicator]).gameObject.SetActive(false);
    }
}
