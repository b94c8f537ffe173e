/*
 * Builds one playable level from its number. The constructor picks colors, backdrop, song, unlock
 * list and popups for that number and feeds a fixed layout string to processLevelString.
 * initObjects must run first, because it registers the named templates that the placement helpers
 * and swapIceMountains look up by name. processLevelString walks the string once, moving the
 * shared horizontal cursor gx and calling one placement helper per character. Each helper places
 * elements at the current cursor and most then push gx forward, so spacing comes from both the
 * string and the values the helpers add.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    public class Level : PlayLevel
    {
        /// <summary>
        /// Horizontal placement cursor shared by processLevelString and every placement helper; it
        /// starts at 0 and only grows while the layout string is read.
        /// </summary>
        int gx;
        /// <summary>
        /// Seeded from the level number, so the mountain variants drawMountain picks come out in
        /// the same sequence each time a given level is built; level 3, for example, always uses
        /// seed 300.
        /// </summary>
        Random levelRn;
        public Level(Game game, int lnum, string unlocktext) : base(game)
        {
            this.unlocktext = unlocktext;
            gx = 0;
            this.lnum = lnum;
            backColor = Color.SkyBlue;
            // Derived from the sky blue back color with 0.3 alpha. Every case below that changes
            // backColor also sets its own waterBGColor.
            waterBGColor = new Color(backColor, 0.3f);
            drawClouds = true;
            cloudColor = Color.White;
            levelSongName = "back1";
            // Holds the level numbers this level opens: level 7 lists three, and levels 8 and 9
            // list none.
            levelToUnlock = new List<int>();
            levelRn=new Random(lnum*100);
            // Must come before the switch, since the placement helpers and swapIceMountains find
            // templates by the names registered here.
            initObjects(game);
            // A level number outside 0 to 13 matches no case, so no layout is read, nothing is
            // listed to unlock, and the colors and song keep the defaults set above.
            switch (lnum)
            {
                //make normal levels
                case 0:
                   // This layout holds eight P marks, matched in count by the eight popup textures
                   // added below.
                   processLevelString(game, "c P          P          1   2   1   cP        m     m     M   cP         4     4      cP         -      ,     ~    D    d    c  P         P       00     00     00     d   P    BBB  bbb    E");
                    levelToUnlock.Add(1);

                    popup.Add(game.Content.Load<Texture2D>("popup_welcome"));
                    popup.Add(game.Content.Load<Texture2D>("popup_avoidmines"));
                    popup.Add(game.Content.Load<Texture2D>("popup_jumpover"));
                    popup.Add(game.Content.Load<Texture2D>("popup_divequickly"));
                    popup.Add(game.Content.Load<Texture2D>("popup_launchmissiles"));
                    popup.Add(game.Content.Load<Texture2D>("popou_missilesstationarymines"));
                    popup.Add(game.Content.Load<Texture2D>("popup_dropbombs"));
                    popup.Add(game.Content.Load<Texture2D>("popup_pickupcrates"));
                    break;

                case 1:
                    levelToUnlock.Add(2);
                    processLevelString(game, "c     M   BB   M c     4   M   c   BBB    1 c       d D       D d c     222  BB    m      c   BBB    4   B   4   B   1 c        D   d    Dd     c   BBB   M     m   BB   4       222    b    333    b     22      11  c     d   d D  M   c BBB    M    B    4   c BB     m   B    c  M  BB   M   4 c       D  BBBc    11    22  BB   M    c E");
                    levelSongName = "back2";
                    break;

                case 2:
                    levelToUnlock.Add(3);

                    processLevelString(game, "c     M m  BB   1 c  BB   '     1 c      D D   d d c   BBB   '-,   cBB   M  m  M   c     d  d   DdBBB c   4   4    M  c    2  b 33    1 BBBc    b4b     M   c   BB    M    2   -   c      Dd   dD c     2  BBB   11  BBB    M  BB   c   BBB   '-,  c  BB   M  m  M c     DdDd  cBBB   4   4    M c    2  b 33 c    1 BBB    b4b     M  c E");
                    levelSongName = "back4";
                    break;

                case 3:
                    levelToUnlock.Add(4);

                    processLevelString(game, "c    111  BBB  M    44  cbb    M   c    dD J   J D d bbc    !  BB    M BBBc     '-,     M m   c d D d D J J  c    ! b  ! b  ! c   J   M    cBb    22    mBBB   4   M cBB   4    44   c  BBJ  J  d d c     ! bb   222     111  cBBB      ! b  ! b  ! c     M      Bb    22   J J d D c    mBBB   4   M BB  M c    4    44  11    c E");
                    levelSongName = "back5";
                    break;

                case 4:
                    levelToUnlock.Add(5);

                    processLevelString(game, "c   1 BBB  11   b44b    J J M M  bbc   !! bb  !! BB  !!   c   BBJJ dD D d J J  M M cBB 22 33 44   BB   M  Mm   c    44    'b -b ,  M B bb d d  D J J c    44 B 44 B 11 bbbBBB   c   BBDdDdDdDd  M M BB 22 33 44  c BB   M  Mm   c    44   44  dDd c    11  22  33  cBB  M  '-,b '-,b '-,   c  DdDd J dDdD  m c   111    hM    c E");
                    levelSongName = "back1";
                    break;

                case 5:
                    levelToUnlock.Add(6);

                    processLevelString(game, "c   JJ dDdDJJdDdD c    4  cBBB   44  DDdd   444   c  J J J J dDdD J J cBB  44  bb   4     > bbbc     M   c   BB    dddd D D D J J J c   4444    BB  M  11 c   Mm  B  !! b  M cB   !1!  b  !1!  B   !1!    MM   c   DDddDD  J J J JJ J J d D c     44   Bb    4  c    >    bb     1   BBB   bbb  BBB    c   Mm  B  !! b  M B  !1!  bJ  !1!  BJ   !1! c    ddDD   MM c     11 22 11    c E");
                    levelSongName = "back2";
                    break;

                case 6:
                    levelToUnlock.Add(7);
                    waterBGColor = new Color(122, 122, 122, 150);
                    cloudColor = new Color(172, 118, 65, 150);
                    bgPic = game.Content.Load<Texture2D>("bg_sunset");
                    
                    processLevelString(game, "c     MB  mB  MB   J J !'bb  c    MB   JM      bbJdDdDJ c BBB  'h bb    44  BB  J J 44    Mm   c   b    JdJDJdJD   !!!  c BBB  bbb  '-,   >  c     M      JJD BBBc    11 22 33b 44b 33 22 11 c     JJBB  M  m   c   BB   44b  J MBB   MBBB   b c     MB  mB  MB >    !'bb  JD  MB   M  c    bbbJDJdJDJd  c   'h bb  Dddd  44  BB   44    Mm JJ  c E");
                    levelSongName = "back4";
                    break;

                case 7:
                    // Level 7 is the only level here that opens more than one other level.
                    levelToUnlock.Add(8);
                    levelToUnlock.Add(9);
                    levelToUnlock.Add(10);
                    backColor = Color.Black;
                    waterBGColor = Color.Black;
                    cloudColor = new Color(28, 28, 28, 180);
                    bgPic = game.Content.Load<Texture2D>("bg_nightSky");

                    processLevelString(game, "c  BBB  4b   M b  4  BB  !!  JDJdJDJd c   bbb BBB  J  4 M 4  BB  Mm bb  M  4   c  JDJDJ b  1 2 33 2  BBB  4  BBB   1  dDdJ c   bbb   m  bb  m1 M   M b  mm bbBB   44  BB  ddd  44  c bb   111 b  44 B  111 bb DJD  M  1  M  bbb   BBB   c  dDD 4 M 4 > BB  Mm bb  M  4  DdDJ c   > b  1 2 33 2  BBB  4  BBB   1  JDJd c E");
                    levelSongName = "back5";
                    break;

                case 8:
                    processLevelString(game, "c P      BBBB  ,4  B  ,4  B  -2  B  -3  B   -2  B  -1   c   bbb   m!m!m   c   bbb     'h'h' !   c    4!  1!  2!  3!  2!  1!   4!   c    BBBB  bbb   M  111 M  11 22 33 22 BBB  M   c    ,4  b  ,4  b  -2  b  -3  b   -2  b  -1    Mm   BBB   c E");
                    popup.Add(game.Content.Load<Texture2D>("popup_missilesdeactivated"));
                    levelSongName = "back3";
                    break;

                case 9:
                    processLevelString(game, "c   bbbBBB   SSS   bbbBBB 00 c SSS   BBB bbb BBB SSS 00  bbbBBB  bbbBBB  SSS 00 c SSS   SSS 00  bbbBBB  SSS    BBB bbb BBB SSS  00 c  bbbBBB  bbbBBB  SSS 00  SSS   SSS   bbbBBB  SSS  00    c E");
                    levelSongName = "back1";
                    break;

                case 10:
                    levelToUnlock.Add(11);
                    backColor = Color.PaleTurquoise;
                    waterBGColor = new Color(0, 100, 200, 255);
                    // Runs before processLevelString, as in cases 11 to 13, so the mountain
                    // templates already carry the ice textures when the layout places mountains.
                    swapIceMountains(game);   
                    processLevelString(game, "c  BBB   JJ M  bb  GG d d d b BB Jc   m BB  G!g ^ BBB  M  DJ cP.. BBB   0000000440000000  bbc   44 DJ G  d dBB  mM   c   bbBB   bbBB JdDJ m  bb   44 BB  G!g^ c   G  BBB  b44b  DD 11 B  22 B  11  BBbb D DJ  M BBB    c   BBB >P       0000000440000000  bb  44  ! ! !  d 44   G  BB  mM   c DJDJ  MM   hMh   44   BBB  J J c E");
                    popup.Add(game.Content.Load<Texture2D>("popup_chainreaction"));
                    popup.Add(game.Content.Load<Texture2D>("popup_chainreaction"));
                    levelSongName = "back2";
                    break;

                case 11:
                    levelToUnlock.Add(12);
                    cloudColor = new Color(222, 168, 115, 150);
                    bgPic = game.Content.Load<Texture2D>("bg_coldSunset");
                    backColor = Color.PaleTurquoise;
                    waterBGColor = new Color(0, 100, 200, 255);
                    swapIceMountains(game);   
                    processLevelString(game, "c    m    44   DdJ G   J J J d 44 c P       0000000g0000040000000  c   >    c      dDdJ G!g      M g   c  dDdJdJP       0000000g0000040000000  c   >     c     444    >    M c bbb dJd BBB  DJD 4 M 4  BB  Mm bb dDdD M  4   c  dDdDJdDdDj c>   bb  44 bb   c M m  JDJ 11  m   44  BBB   c   J J >  G!g   M g  c JdP       0000000g0000040000000  c   >    c    !   333   JdDj  >     M c E");
                    popup.Add(game.Content.Load<Texture2D>("popup_chainreaction"));
                    popup.Add(game.Content.Load<Texture2D>("popup_chainreaction"));
                    popup.Add(game.Content.Load<Texture2D>("popup_chainreaction"));
                    levelSongName = "back4";
                    break;

                case 12:
                    levelToUnlock.Add(13);
                    backColor = Color.PaleTurquoise;
                    waterBGColor = new Color(0, 25, 50, 255);
                    cloudColor = new Color(28, 28, 28, 180);
                    bgPic = game.Content.Load<Texture2D>("bg_nightSky");
                    swapIceMountains(game);   
                    processLevelString(game, "c   BBbbb M  M  G!G   DdJdDJc  P  F00000004 F00000004mF00000004  BBB M m  11  22  11 BBB 44 Jd V   c   JdJdDdJ cbbb   V  c>   BBB c bbb    J Jd d c  ' >    V cBBB  bb -    b JdDJdDJdDJ c  >  c    '  h  M 44 BBB  44   c   bbb  0000000g0000040000000  J JdD  J 444  M ! M c     JdDJdDJ > BB  111 222  BBB111 c BB  444 > BBBbbb M    dDdDdD c GVGV   F3F4  BBBBB  m b M c    dDdDdDBBBBB  44  BBBBB    c E");
                    popup.Add(game.Content.Load<Texture2D>("popup_chainreaction"));
                    levelSongName = "back5";
                    break;

                case 13:
                    levelToUnlock.Add(14);
                    backColor = Color.PaleTurquoise;
                    waterBGColor = Color.Black;
                    cloudColor = new Color(28, 28, 28, 180);
                    bgPic = game.Content.Load<Texture2D>("bg_nightSky");
                    swapIceMountains(game);   
                    processLevelString(game, "c   BBB      dDJdDJ M c   !'-,  !'-,  !'-, !'-, c     JdJdD  M BBBbbb   V   VGVGGV  h M  M!M  bbbBBBDdJdDdJd   c    !4     4!    !1    !2     !4!    Jd ,4   c   BBBB dDJdDdJdJP c F00000004mF00000004mF00000004  bbbb   c   bbbb  JdDdJdDdJ  'h'h' !     ' >  11   V BBB  bb -  c      dJdJdJdJc  !4!    !4!    !1!   !2!    !4! c     ,4   JdJdJdDdDdJ M BBBBBBBBBB  M  cBBBBBBBBBB JdJdJ!JdJdJdJ!JdJdJdJ!JdJdJ-J J J c  E");
                    popup.Add(game.Content.Load<Texture2D>("popup_chainreaction"));
                    levelSongName = "back6";
                    break;
            }
        }

        /// <summary>
        /// Reads the layout one character at a time, and any character with no case is skipped. A
        /// space moves gx by 200 and a dot by 500, while the other characters place something at
        /// the current gx. For example, "  ." moves the cursor 900 and places nothing.
        /// </summary>
        private void processLevelString(Game game, string ls)
        {
            foreach (char c in ls.ToCharArray())
            {
                switch (c)
                {
                    // Digits pick mine columns. 0 is one mine on a low base, 1 a surface mine on a
                    // base, 2 and 3 add one and two lower mines under the surface mine, and 4 is a
                    // surface mine over three mines on a chain with no base.
                    case '0':
                        drawLowMine(game, gx);
                        break;
                    case '1':
                        drawSingleMine(game, gx);
                        break;
                    case '2':
                        drawDoubleMine(game, gx);
                        break;
                    case '3':
                        drawTripleMine(game, gx);
                        break;
                    case '4':
                        drawQuadMine(game, gx);
                        break;
                    // F is like 4, but a fourth regular mine at 332 takes the surface mine's
                    // place. V is a surface mine over three sinker mines with no chain.
                    case 'F':
                        drawQuadMineJumpable(game, gx);
                        break;
                    case 'V':
                        drawQuadSinkerMine(game, gx);
                        break;
                    // Besides placing the sprite, drawCheckpoint also records gx in checkpoints.
                    case 'c':
                        drawCheckpoint(game, gx);
                        break;
                    // The letter picks crate height: B at 400, b at 600, S at 130. Each crate
                    // moves gx by twice El's result.
                    case 'B':
                        drawCrate(game, gx, 400);
                        break;
                    case 'b':
                        drawCrate(game, gx, 600);
                        break;
                    // Places nothing and leaves gx unchanged; it only records where the level
                    // ends.
                    case 'E':
                        endlevelX = gx;
                        break;
                    // G moves gx past the glacier, while g places one without moving gx, so the
                    // next element starts at the same x.
                    case 'G':
                        drawGlacier(game, gx,false);
                        break;
                    case 'g':
                        drawGlacier(game, gx, true);
                        break;
                    // Mountain heights are M 225, m 350, h 400 and ^ 480; the texture variant
                    // comes from levelRn.
                    case 'M':
                        drawMountain(game, gx, 225);
                        break;
                    case 'm':
                        drawMountain(game, gx, 350);
                        break;
                    case 'h':
                        drawMountain(game, gx, 400);
                        break;
                    case 'S':
                        drawCrate(game, gx, 130);
                        break;
                    // T and P record positions only. In each level defined here, the number of P
                    // marks equals the number of popup textures the constructor adds.
                    case 'T':
                        gameTextX.Add(gx);
                        break;
                    case 'P':
                        popupX.Add(gx);
                        break;
                    case '^':
                        drawMountain(game, gx, 480);
                        break;
                    // Skimmer mines come at three depths, 350, 500 and 650, and none of them moves
                    // the cursor.
                    case '\'':
                        drawSkimmerMine(game, gx, 350);
                        break;
                    case '-':
                        drawSkimmerMine(game, gx, 500);
                        break;
                    case ',':
                        drawSkimmerMine(game, gx, 650);
                        break;
                    case '!':
                        drawSinkerMine(game, gx);
                        break;
                    // A chaser is always placed at y 720, whatever row the layout suggests.
                    case '>':
                        drawChaserMine(game, gx);
                        break;
                    case ' ':
                        gx += 200;
                        break;
                    case '.':
                        gx += 500;
                        break;
                    // The three death fish letters differ only in the start y and the two limits
                    // passed to DeathFish.
                    case 'D':
                        drawDeathFish(game, gx,400,500,370);
                        break;
                    case 'd':
                        drawDeathFish(game, gx, 600, 680,560);
                        break;
                    case 'J':
                        drawDeathFish(game, gx, 600,680, 325);
                        break;
                }
            }
        }

        /// <summary>
        /// Each Obj call below is followed by settings written through obj[objs]. Where
        /// addMineExplosion is used, it must run before any objOnDestroy field is set, because it
        /// replaces objOnDestroy with a new object.
        /// </summary>
        private void initObjects(Game game)
        {
            // Registers spr_mountain1 to spr_mountain5, the same range drawMountain draws from and
            // swapIceMountains replaces.
            for (int a = 1; a <= 5; a++)
            {
                Obj(game, "spr_mountain" + a.ToString());
                obj[objs].colResult = -1;
            }

            Obj(game, "spr_glacier");
            obj[objs].colResult = -1;
            obj[objs].bob = 5;

            Obj(game, "spr_minechainwide");
            Obj(game, "spr_minechainthin");
            Obj(game, "spr_minebase");
            obj[objs].colResult = -1;

            Obj(game, "ani_mine", 4, 1, 0, 30);
            addMineExplosion(game);
            obj[objs].objOnDestroyOffset = new Vector2(-81, -30);
            obj[objs].bob = 10;
            obj[objs].objOnDestroy.bob = 10;
            obj[objs].colResult = -1;
            obj[objs].destroyOnCollision = true;
            obj[objs].objOnDestroy.colResult = -1;

            obj[objs].randomstartframe = true;

            // Same setup as ani_mine except the explosion offset, whose y is 205 rather than -30.
            Obj(game, "ani_surfacemine", 8, 1, 0, 15);
            addMineExplosion(game);
            obj[objs].objOnDestroyOffset = new Vector2(-81, 205);
            obj[objs].bob = 10;
            obj[objs].objOnDestroy.bob = 10;
            obj[objs].colResult = -1;
            obj[objs].destroyOnCollision = true;
            obj[objs].objOnDestroy.colResult = -1;
            obj[objs].randomstartframe = true;

            // The crate's objOnDestroy is a spr_10points object with a single move vector of (-2,
            // -5), not an explosion.
            Obj(game, "spr_crate");
            obj[objs].objOnDestroy = new GameObj(game, "spr_10points", 4, 2, 1, 3);
            obj[objs].objOnDestroy.move.Add(new Vector2(-2, -5));
            obj[objs].bob = 10;
            obj[objs].colResult = 10;

            Obj(game, "spr_checkpoint");
            obj[objs].bob = 10; 

            Obj(game, "LOGO_spr_doneskull");
            obj[objs].colResult = -2;

            // Gets two move/moveto pairs: (5, 0) toward (300, 0), then (-5, 0) toward (0, 0).
            Obj(game, "ani_skimmermine", 2, 1, 0, 30);
            addMineExplosion(game);
            obj[objs].objOnDestroyOffset = new Vector2(-81, -30);
            obj[objs].colResult = -1;
            obj[objs].destroyOnCollision = true;
            obj[objs].randomstartframe = true;
            obj[objs].move.Add(new Vector2(5, 0));
            obj[objs].moveto.Add(new Vector2(300, 0));
            obj[objs].move.Add(new Vector2(-5, 0));
            obj[objs].moveto.Add(new Vector2(0, 0));

            // Same pattern as the skimmer but vertical: (0, 5) toward (0, 300), then (0, -5)
            // toward (0, 0).
            Obj(game, "ani_sinkermine", 4, 1, 0, 29);
            addMineExplosion(game);
            obj[objs].objOnDestroyOffset = new Vector2(-81, -30);
            obj[objs].colResult = -1;
            obj[objs].destroyOnCollision = true;
            obj[objs].move.Add(new Vector2(0, 5));
            obj[objs].moveto.Add(new Vector2(0, 300));
            obj[objs].move.Add(new Vector2(0, -5));
            obj[objs].moveto.Add(new Vector2(0, 0));

            Obj(game, "ani_chasermine", 2, 1, 0, 30);
            addMineExplosion(game);
            obj[objs].objOnDestroyOffset = new Vector2(-81, -30);
            obj[objs].colResult = -1;
            obj[objs].destroyOnCollision = true;


            // Shares the mine explosion but sets no objOnDestroyOffset.
            Obj(game, "spr_deathfish");
            addMineExplosion(game);
            obj[objs].colResult = -1;
            obj[objs].destroyOnCollision = true;
        }

        /// <summary>
        /// Builds a four-texture explosion from ani_explosion_mine and its three numbered variants,
        /// and assigns it to the entry at obj[objs].
        /// </summary>
        private void addMineExplosion(Game game)
        {
            obj[objs].objOnDestroy = new GameObj(game, "ani_explosion_mine", 4, 4, 1, 3);
            obj[objs].objOnDestroy.addTexture(game, "ani_explosion_mine2");
            obj[objs].objOnDestroy.addTexture(game, "ani_explosion_mine3");
            obj[objs].objOnDestroy.addTexture(game, "ani_explosion_mine4");
        }

        /// <summary>
        /// levelRn.Next(5) returns 0 to 4, so n is 1 to 5 and always names a registered mountain;
        /// gx then moves by El's result.
        /// </summary>
        private void drawMountain(Game game,int x,int y)
        {
            int n = levelRn.Next(5) + 1;

            gx += El(x, y, "spr_mountain" + n.ToString());
        }

        /// <summary>
        /// With drawunder true the glacier is placed at y 320 without moving gx.
        /// </summary>
        private void drawGlacier(Game game,int x,bool drawunder)
        {
            if (drawunder)
            {
                El(x, 320, "spr_glacier");
            }
            else
            {
                gx += El(x, 320, "spr_glacier");
            }
        }

        /// <summary>
        /// The base sits at 520 and the mine at 468, above the base's top.
        /// </summary>
        private void drawLowMine(Game game, int x)
        {
            placeMineBase(game, x, 520);
            gx += El(x, 468, "ani_mine");
        }

        private void drawSingleMine(Game game, int x)
        {
            placeMineBase(game, x, 380);
            gx += El(x, 100, "ani_surfacemine");
        }

        /// <summary>
        /// Only the last El result moves gx; the surface mine shares the same x.
        /// </summary>
        private void drawDoubleMine(Game game, int x)
        {
            placeMineBase(game, x, 450);
            El(x, 100, "ani_surfacemine");
            gx += El(x, 400, "ani_mine");
        }

        private void drawTripleMine(Game game, int x)
        {
            placeMineBase(game, x, 520);
            El(x, 100, "ani_surfacemine");
            El(x, 400, "ani_mine");
            gx += El(x, 468, "ani_mine");
        }

        private void drawQuadMine(Game game, int x)
        {
            placeMineChain(game, x, 590);
            El(x, 100, "ani_surfacemine");
            El(x, 400, "ani_mine");
            El(x, 468, "ani_mine");
            gx += El(x, 536, "ani_mine");
        }

        private void drawQuadMineJumpable(Game game, int x)
        {
            placeMineChain(game, x, 590);
            El(x, 332, "ani_mine");
            El(x, 400, "ani_mine");
            El(x, 468, "ani_mine");
            gx += El(x, 536, "ani_mine");
        }

        /// <summary>
        /// Unlike the other stacks, no chain or base is placed under these mines.
        /// </summary>
        private void drawQuadSinkerMine(Game game, int x)
        {
            El(x, 100, "ani_surfacemine");
            El(x, 400, "ani_sinkermine");
            El(x, 468, "ani_sinkermine");
            gx += El(x, 536, "ani_sinkermine");
        }

        /// <summary>
        /// Leaves gx unchanged, so the skimmer shares its x with whatever the next character
        /// places.
        /// </summary>
        private void drawSkimmerMine(Game game, int x, int y)
        {
            El(x, y, "ani_skimmermine");
        }

        private void drawSinkerMine(Game game, int x)
        {
            gx += El(x, 350, "ani_sinkermine");
        }

        /// <summary>
        /// Builds a ChaserBomb directly instead of going through El: els is incremented, the object
        /// is appended to el, and gx moves by one frame's width, tex[0].Width divided by
        /// animFrames.X. When animFrames.X is not positive, the full width is used, which avoids
        /// dividing by zero. Example: a 240 pixel strip with animFrames.X of 2 moves gx by 120. If
        /// no template named ani_chasermine is found, nothing is added and gx stays put.
        /// </summary>
        private void drawChaserMine(Game game, int x)
        {
            GameObj go = objByName("ani_chasermine");
            if (go != null)
            {
                els++;
                el.Add(new ChaserBomb(go, new Vector2(x, 720), rn));
                int frames = 1;
                if (go.animFrames.X > 0)
                {
                    frames = (int)go.animFrames.X;
                }
                gx += (go.tex[0].Width / frames);
            }
        }

        /// <summary>
        /// Same steps as drawChaserMine, but it builds a DeathFish at (x, y) with the two limits
        /// from the layout character.
        /// </summary>
        private void drawDeathFish(Game game, int x,int y,int lolimit,int hilimit)
        {
            GameObj go = objByName("spr_deathfish");
            if (go != null)
            {
                els++;
                el.Add(new DeathFish(go, new Vector2(x, y), lolimit,hilimit, rn));
                int frames = 1;
                if (go.animFrames.X > 0)
                {
                    frames = (int)go.animFrames.X;
                }
                gx += (go.tex[0].Width / frames);
            }
        }

        /// <summary>
        /// The checkpoint x is added to checkpoints before the sprite is placed at y 315.
        /// </summary>
        private void drawCheckpoint(Game game, int x)
        {
            checkpoints.Add(x);
            gx += El(x, 315, "spr_checkpoint");
        }

        /// <summary>
        /// Doubling El's result gives each crate twice the spacing El reports.
        /// </summary>
        private void drawCrate(Game game, int x, int y)
        {
            gx += 2 * El(x, y, "spr_crate");
        }

        /// <summary>
        /// Overwrites the first texture of each mountain template with its ice counterpart. This
        /// relies on initObjects having registered spr_mountain1 to 5.
        /// </summary>
        private void swapIceMountains(Game game)
        {   
            for (int i = 1; i <= 5; i++)
            {
                objByName("spr_mountain" + i.ToString()).tex[0] = game.Content.Load<Texture2D>("spr_mountain_ice" + i.ToString());
            }
        }

        /// <summary>
        /// Places a chain whose top is at y, with the base 6 above it. Example: y 380 gives links
        /// at 382, 402, 423, 444, 465 and 486, and the base at 374.
        /// </summary>
        protected void placeMineBase(Game game, int x, int y)
        {
            placeMineChain(game, x, y);
            El(x, y - 6, "spr_minebase");
        }

        /// <summary>
        /// Places six links at 2, 22, 43, 64, 85 and 106 below y, alternating wide and thin. After
        /// each El call, bob is set through el[els] to 10, 9, 8, 5 and 2, falling toward the
        /// bottom, and the sixth link gets no bob here. No link moves gx.
        /// </summary>
        protected void placeMineChain(Game game, int x, int y)
        {
            El(x, y + 2, "spr_minechainwide");
            el[els].bob = 10;

            El(x, y + 22, "spr_minechainthin");
            el[els].bob = 9;

            El(x, y + 43, "spr_minechainwide");
            el[els].bob = 8;

            El(x, y + 64, "spr_minechainthin");
            el[els].bob = 5;

            El(x, y + 85, "spr_minechainwide");
            el[els].bob = 2;

            El(x, y + 106, "spr_minechainthin");
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
