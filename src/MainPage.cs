/*
 * Runs the title menu. Start builds the buttons, a title that slides in, a bobbing bird and a
 * strip of clouds, and HandleUpdate scrolls the clouds every frame. The clouds work as a conveyor:
 * they drift left at a fixed speed, and each one that leaves the screen is moved behind the cloud
 * at _lastCloudSpriteIndex, which then becomes the new tail. The sound setting lives in the
 * SoundEnabled preference. Two buttons stacked in one spot show it, and only one is visible at a
 * time. Enabled turns hit-testing off or on for all eight stored buttons through
 * Page.EnableButton.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class MainPage : Page
{
    FButton _soundOnButton;
    FButton _soundOffButton;
    FButton _playButton;
    FButton _twitterButton;
    FButton _facebookButton;
    /// <summary>
    /// Cloud drift in ground-piece widths per second. With a 200-unit piece, clouds move 70 units a
    /// second.
    /// </summary>
    private static float kCloudSpeed = 0.35f;
    FButton _leaderboardButton;
    private FButton _infoButton;
    FButton _changeCharacterButton;
    Twirliebird _bird;
    List<FSprite> _cloudSprites;
    /// <summary>
    /// Index into _cloudSprites of the rightmost cloud, which recycled clouds are lined up behind.
    /// </summary>
    int _lastCloudSpriteIndex;
    /// <summary>
    /// Width of the Ground_01 sprite, used only as the unit for cloud speed.
    /// </summary>
    float _pieceWidth;

    public MainPage()
    {
        ListenForUpdate( HandleUpdate );
        ListenForResize(HandleResize);
    }

    public override void Start ()
    {
        
        // Turns on sortZ ordering so the buttons and title (10) draw over the bird (6), which
        // draws over the clouds (1).
        shouldSortByZ = true;
        _playButton = new FButton("PlayButton");
        AddChild(_playButton);
        _playButton.x = Futile.screen.halfWidth;
        // Centred horizontally, with its top edge at the vertical middle of the screen.
        _playButton.y = Main.instance.halfHeight - _playButton.sprite.height / 2.0f;
        _playButton.sortZ = 10;
        _playButton.SignalRelease += this.HandlePlayButtonSignalRelease;

        FSprite titleSprite = new FSprite("Title2");
        AddChild(titleSprite);
        titleSprite.x = Futile.screen.halfWidth;
        // The title rests at three quarters of the screen height. Its resting position is captured
        // next, before x is moved off screen.
        titleSprite.y = Main.instance.halfHeight + Main.instance.halfHeight/2;
        titleSprite.sortZ = 10;

        Vector2 startPos = new Vector2(titleSprite.x, titleSprite.y);
        // Starts fully past the right edge (10% beyond the screen plus half the sprite) so the
        // chain below slides it in.
        titleSprite.x = Futile.screen.width * 1.1f + titleSprite.textureRect.width / 2;
        
        // The chain slides the title in over 0.25s and holds for 0.15s (a tween to the same x). It
        // then swings left by 10%, 5% and 2.5% of the resting x, returning after each swing. The
        // whole chain lasts 0.97s and plays once.
        TweenChain titleChain = new TweenChain();
        titleChain.append(new Tween(titleSprite, 0.25f, new TweenConfig().floatProp("x", startPos.x)));
        titleChain.append(new Tween(titleSprite, 0.15f, new TweenConfig().floatProp("x", startPos.x)));
        titleChain.append(new Tween(titleSprite, 0.12f, new TweenConfig().floatProp("x", startPos.x - startPos.x*.1f)));
        titleChain.append(new Tween(titleSprite, 0.1f, new TweenConfig().floatProp("x", startPos.x)));
        titleChain.append(new Tween(titleSprite, 0.1f, new TweenConfig().floatProp("x", startPos.x - startPos.x*.05f)));
        titleChain.append(new Tween(titleSprite, 0.1f, new TweenConfig().floatProp("x", startPos.x)));
        titleChain.append(new Tween(titleSprite, 0.1f, new TweenConfig().floatProp("x", startPos.x -startPos.x*.025f)));
        titleChain.append(new Tween(titleSprite, 0.05f, new TweenConfig().floatProp("x", startPos.x)));
        titleChain.play();
        
        _infoButton = new FButton("InfoButton");
        AddChild(_infoButton);
        _infoButton.x = _infoButton.sprite.width / 2.0f + Futile.screen.halfWidth * 0.02f;
        _infoButton.y = _infoButton.sprite.height / 2.0f + Main.instance.halfHeight * 0.02f;
        _infoButton.sortZ = 10;
        _infoButton.SignalRelease += this.HandleInfoButtonSignalRelease;
        
        _soundOnButton = new FButton("SoundOnButton");
        // Each button after the info button is placed one of its own widths plus a 1% margin to
        // the right of the one before it.
        _soundOnButton.x = _infoButton.x + _soundOnButton.sprite.width + Futile.screen.halfWidth * 0.02f;
        _soundOnButton.y = _infoButton.y;
        _soundOnButton.sortZ = 10;
        _soundOnButton.SignalRelease += this.Handle_soundOnButtonSignalRelease;
        AddChild(_soundOnButton);
        
        // Sits on the same spot as the sound-on button. The handlers swap their visibility so only
        // one shows.
        _soundOffButton = new FButton("SoundOffButton");
        _soundOffButton.x = _soundOnButton.x;
        _soundOffButton.y = _soundOnButton.y;
        _soundOffButton.sortZ = 10;
        _soundOffButton.SignalRelease += this.Handle_soundOffButtonSignalRelease; 
        AddChild(_soundOffButton);
        
        // The sound-on button shows only when the preference is 1. Otherwise, including when it
        // has never been saved (GetInt then returns 0), the sound-off button shows.
        if(PlayerPrefs.GetInt("SoundEnabled") == 1)
        {
            _soundOffButton.isVisible = false;
        }
        else
        {
            _soundOnButton.isVisible = false;
        }
        
        _changeCharacterButton = new FButton("ChangeCharacterButton");
        AddChild(_changeCharacterButton);
        _changeCharacterButton.x = _soundOnButton.x + _changeCharacterButton.sprite.width + Futile.screen.halfWidth * 0.02f;
        _changeCharacterButton.y = _infoButton.y;
        _changeCharacterButton.sortZ = 10;
        _changeCharacterButton.SignalRelease += this.HandleChangeCharacterButton;
        
        _leaderboardButton = new FButton("LeaderboardButton");
        AddChild(_leaderboardButton);
        _leaderboardButton.x = Futile.screen.halfWidth;
        _leaderboardButton.y = _leaderboardButton.sprite.height / 2.0f + Main.instance.halfHeight * 0.02f;
        _leaderboardButton.sortZ = 10;
        _leaderboardButton.SignalRelease += this.HandleLeaderboardButtonSignalRelease;

        
        _twitterButton = new FButton("TwitterButton");
        AddChild(_twitterButton);
        // Anchored to the bottom-right corner. The Facebook button is then placed one of its
        // widths plus a margin to the left.
        _twitterButton.x = Futile.screen.width - _twitterButton.sprite.width / 2.0f - Futile.screen.halfWidth * 0.02f;
        _twitterButton.y = _twitterButton.sprite.height / 2.0f + Main.instance.halfHeight * 0.02f;
        _twitterButton.sortZ = 10;
        _twitterButton.SignalRelease += this.HandleTwitterButtonSignalRelease;
        
        _facebookButton = new FButton("FacebookButton");
        AddChild(_facebookButton);
        _facebookButton.x = _twitterButton.x - _facebookButton.sprite.width- Futile.screen.halfWidth * 0.02f;
        _facebookButton.y = _twitterButton.y;
        _facebookButton.sortZ = 10;
        _facebookButton.SignalRelease += this.HandleFacebookButtonSignalRelease;

        FSprite followSprite = new FSprite("FollowUs");
        AddChild(followSprite);
        // The follow caption is left-aligned with the Facebook button and sits above it. The arrow
        // sits just left of the Facebook button, with its top level with the caption's centre.
        followSprite.x = _facebookButton.x - _facebookButton.sprite.width/2 + followSprite.width/2;
        followSprite.y = _facebookButton.y + _facebookButton.sprite.height/2 + followSprite.height/2 + Futile.screen.halfWidth*0.02f;
        followSprite.sortZ = 10;
        FSprite followArrowSprite = new FSprite("FollowUsArrow");
        AddChild(followArrowSprite);
        followArrowSprite.x = _facebookButton.x - _facebookButton.sprite.width/2 - followArrowSprite.width/2;
        followArrowSprite.y = followSprite.y - followArrowSprite.height/2;
        followArrowSprite.sortZ = 10;
        
        _bird = new Twirliebird("Twirliebird",CharacterState.CharacterStateUp, new Vector2(0,0));
        _bird.x = Futile.screen.halfWidth;
        // The bird hovers halfway between the screen middle and the title's resting height.
        _bird.y = Main.instance.halfHeight + (startPos.y-Main.instance.halfHeight)/2.0f;
        _bird.sortZ = 6;
        AddChild(_bird);
        TweenChain birdChain = new TweenChain();
        // Repeats forever (-1) in ping-pong. The bird swings diagonally between +1/12 width, +1/8
        // height and the opposite offset from its start, 0.25s per leg.
        birdChain.setIterations(-1, LoopType.PingPong);
        birdChain.append(new Tween(_bird, 0.25f, new TweenConfig().floatProp("x", _bird.x+_bird.GetSize().width/12).floatProp("y", _bird.y+_bird.GetSize().height/8)));
        birdChain.append(new Tween(_bird, 0.25f, new TweenConfig().floatProp("x", _bird.x-_bird.GetSize().width/12).floatProp("y", _bird.y-_bird.GetSize().height/8)));
        birdChain.play();
        _bird.setState(CharacterState.CharacterStateUp, false);
        
        _cloudSprites = new List<FSprite>();
        
        _lastCloudSpriteIndex = -1;
        // Only the width is read. This sprite is never added to the page.
        _pieceWidth = new FSprite("Ground_01").width;
        float cloudX = 0;
        _lastCloudSpriteIndex = -1;
        // Lays clouds edge to edge from x = 0 until they cover 1.5 screen widths, which leaves
        // spare clouds off the right edge. Each pass increments _lastCloudSpriteIndex from -1, so
        // it ends on the last, rightmost cloud.
        while (cloudX < Futile.screen.width * 1.5f)
        {
            string cloudName = "Cloud_01";
            // The integer Range excludes its maximum, so this picks 0 to 4, one value per cloud
            // sprite.
            int randomCloud = UnityEngine.Random.Range (0, 5);
            switch (randomCloud)
            {
            case 0:
                cloudName = "Cloud_01";
                break;
            case 1:
                cloudName = "Cloud_02";
                break;
            case 2:
                cloudName = "Cloud_03";
                break;
            case 3:
                cloudName = "Cloud_04";
                break;
            case 4:
                cloudName = "Cloud_05";
                break;
            }
            FSprite cloudSprite = new FSprite(cloudName);
            // The random height keeps the whole cloud inside the screen vertically.
            float cloudY = UnityEngine.Random.Range(cloudSprite.height/2.0f , Main.instance.height - cloudSprite.height/2.0f);
            cloudSprite.x = cloudX + cloudSprite.width / 2.0f;
            cloudSprite.y = cloudY;
            cloudSprite.sortZ = 1;
            AddChild( cloudSprite );
            _cloudSprites.Add(cloudSprite);
            
            cloudX += cloudSprite.width;
            _lastCloudSpriteIndex++;
        }
        
        Main.instance.ShowAd("Main menu");
    }

    private void HandleLeaderboardButtonSignalRelease(FButton button)
    {
        PlayGameServices.showLeaderboard( "YOUR_LEADERBOARD_ID" );
    }

    private void HandleChangeCharacterButton(FButton button)
    {
        Main.instance.GoToPage(PageType.CharacterPage, null, null);
    }

    private void HandleQuitButtonSignalRelease(FButton button)
    {
        Application.Quit();
    }
    
    
    /// <summary>
    /// Pressed while sound is on. It swaps to the off button, stops the music, and saves 0 at once
    /// so the choice survives a restart.
    /// </summary>
    private void Handle_soundOnButtonSignalRelease (FButton button)
    {
        _soundOnButton.isVisible = false;
        _soundOffButton.isVisible = true;
        FSoundManager.StopMusic ();
        PlayerPrefs.SetInt("SoundEnabled",0);
        PlayerPrefs.Save();
        
    }
    
    /// <summary>
    /// The reverse of the handler above. It restarts the theme music at half volume and saves 1.
    /// </summary>
    private void Handle_soundOffButtonSignalRelease (FButton button)
    {   
        _soundOnButton.isVisible = true;
        _soundOffButton.isVisible = false;
        FSoundManager.PlayMusic("ThemeMusic",0.5f);
        PlayerPrefs.SetInt("SoundEnabled",1);
        PlayerPrefs.Save();
    }

    private void HandleInfoButtonSignalRelease(FButton button)
    {
        Main.instance.GoToPage(PageType.InfoPage,null,null);
    }
    
    private void HandleFacebookButtonSignalRelease(FButton button)
    {
        Application.OpenURL("http://www.facebook.com/weltania");
    }
    
    private void HandleTwitterButtonSignalRelease(FButton button)
    {
        Application.OpenURL("http://twitter.com/weltania");
    }
    

    protected void HandleResize(bool wasOrientationChange)
    {       
    }

    #region Button Handlers

    private void HandlePlayButtonSignalRelease(FButton button)
    {
        Main.instance.GoToPage(PageType.GamePage, 1, 1);
    }
    #endregion

    protected void HandleUpdate()
    {
        // Smoothed frame time, so one slow frame does not make the clouds jump.
        float dt = Time.smoothDeltaTime;

        //Move the clouds
        for(int i=0;i<_cloudSprites.Count;i++)
        {
            // For example, a 200-unit piece at 60 fps moves each cloud 200 × 0.35 / 60 ≈ 1.17
            // units per frame.
            _cloudSprites[i].x = _cloudSprites[i].x - _pieceWidth*kCloudSpeed*dt;
        }

        //Recycle clouds
        for(int i=0;i<_cloudSprites.Count;i++)
        {
            // A cloud is recycled once its right edge passes x = 0. It is placed flush against the
            // current tail's right edge and becomes the new tail. A cloud recycled earlier in this
            // same loop is therefore already the anchor for the next one.
            if(_cloudSprites[i].x+_cloudSprites[i].width/2.0f < 0 )
            {
                _cloudSprites[i].x = _cloudSprites[_lastCloudSpriteIndex].x + _cloudSprites[_lastCloudSpriteIndex].width/2.0f + _cloudSprites[i].width/2.0f;
                _lastCloudSpriteIndex = i;
            }
        }
    }

    public override void OnEnter ()
    {
    }

    /// <summary>
    /// Turns hit-testing off or on for all eight stored buttons together. The cloud movement in
    /// HandleUpdate does not depend on it.
    /// </summary>
    public override void Enabled (bool enabled)
    {
        EnableButton(_playButton, enabled);
        EnableButton(_soundOnButton, enabled);
        EnableButton(_soundOffButton, enabled);
        EnableButton(_twitterButton, enabled);
        EnableButton(_facebookButton, enabled);
        EnableButton(_infoButton, enabled);
        EnableButton(_leaderboardButton, enabled);
        EnableButton(_changeCharacterButton, enabled);
    }
}
