/*
 * Swaps certain sprites on the canvases for _ios versions when the login result asks for it.
 * ChangeCanvasImage reads loginkv from Game.GameData.entryResult. On IOS_CHECK it walks every
 * Image under each canvas and replaces sprites by name with ones the three private getters load
 * once and cache. It does nothing while entryResult is null, so call it after that is set.
 */
using UnityEngine;
using UnityEngine.UI;

public enum LoginImageType {
	NORMAL,
	IOS_CHECK,
}


public class ChangeIamge
{
	public static ChangeIamge Instance {
		get {
			return GenericSingleton<ChangeIamge>.Instance;
		}
	}
	private Sprite bg_control_ios;
	/// <summary>
	/// Loads on first use; a failed load leaves the field null, so the next read tries again.
	/// </summary>
	private Sprite Getbg_control_ios
	{
		get {
			if( bg_control_ios == null )
			{
				bg_control_ios = AlleriaUnity.Load<Sprite>( "Common/bg_control_ios" );
			}
			return bg_control_ios;
		}
	}

	private Sprite bg_info_ios;
	private Sprite Getbg_info_ios
	{
		get {
			if( bg_info_ios == null )
			{
				bg_info_ios = AlleriaUnity.Load<Sprite>( "Common/bg_info_ios" );
			}
			return bg_info_ios;
		}
	}

	private Sprite bt_setting_ios;
	private Sprite Getbt_setting_ios
	{
		get {
			if( bt_setting_ios == null )
			{
				bt_setting_ios = AlleriaUnity.Load<Sprite>( "Common/bt_setting_ios" );
			}
			return bt_setting_ios;
		}
	}

	public void ChangeCanvasImage()
	{
		if( Game.GameData.entryResult == null )
			return;
		
		// Values other than 0 and 1 match no case and change nothing.
		switch( (LoginImageType)Game.GameData.entryResult.loginkv )
		{
			case LoginImageType.NORMAL:
				break;
			case LoginImageType.IOS_CHECK:
				GameObject[] canvasList = AlleriaUnity.GetCanvasList;
				if( null != canvasList )
				{
					for( int i = 0; i < canvasList.Length; ++i )
					{
						var images = canvasList[ i ].GetComponentsInChildren<Image>(true);
						for( int j = 0; j < images.Length; ++j )
						{
							if( null == images[ j ].sprite )
								continue;


							if( images[ j ].sprite.name.Equals( "bg_control" ) )
							{
								images[ j ].sprite = Getbg_control_ios;
							}
							else if( images[ j ].sprite.name.Equals( "bg_info" ) )
							{
								images[ j ].sprite = Getbg_info_ios;
							}
							else if( images[ j ].sprite.name.Equals( "bt_setting" ) )
							{
								images[ j ].sprite = Getbt_setting_ios;
							}
						}
					}
				}
				break;
		}
	}
}
