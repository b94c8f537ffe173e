/*
 * Holds two data records. GameInfo is a serializable set of unlocks, best scores and times, high
 * score tables and per-slot settings in fixed-size arrays. PlayerInfo holds one player's running
 * game state and separates a per-level reset, which clears the hit and completion flags, from
 * resetGame, which restores score and lives. reset calls resetGame only once gameover is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    [Serializable]
    public class GameInfo
    {
        public bool[] unlocked;
        public int[] gameBestLevelScore;
        public int[] gameBestLevelTime;
        public int[] allBestLevelScore;
        public int[] allBestLevelTime;
        public string[] allBestLevelScoreName;
        public string[] allBestLevelTimeName;
        public int[] highScore;
        public string[] highScoreName;
        public string[] gamename;
        public bool[] musicOff;
        public bool[] sfxOff;
        public bool[] reverseModeUnlocked;

        public GameInfo()
        {
            // Array sizes fix the valid indexes: unlocked and the two gameBest arrays take 0 to
            // 199, the allBest arrays 0 to 59, and the rest 0 to 9.
            unlocked = new bool[200];
            gameBestLevelScore = new int[200];
            gameBestLevelTime = new int[200];
            allBestLevelScore = new int[60];
            allBestLevelTime = new int[60];
            allBestLevelScoreName = new string[60];
            allBestLevelTimeName = new string[60];
            highScore = new int[10];
            highScoreName = new string[10];
            gamename = new string[10];
            musicOff = new bool[10];
            sfxOff = new bool[10];
            reverseModeUnlocked = new bool[10];
            // Only the first ten unlocked entries start true; the rest keep the default of false.
            for (int a = 0; a < 10; a++)
            {
                unlocked[a] = true;
            }
        }
    }

    public class PlayerInfo
    {
        public string name;
        public PlayerIndex playerIndex;
        public int score;
        public int scoreBeforeLevel;
        public int scoreThisLevel;
        public int lives;
        public bool isHit;
        public bool levelcomplete;
        public bool gameover;
        public bool newGameSelected;
        public float timer;
        public bool sfxmute, bgmute;
        public Cue levelSong;
        public int gamenum;
        public bool newhighscore;
        public int newhighscorenum;

        public PlayerInfo()
        {
            playerIndex = PlayerIndex.One;
            // gameover is still false here, so reset does not call resetGame itself; it is called
            // explicitly on the next line.
            reset();
            resetGame();
        }

        public void reset()
        {
            isHit = false;
            levelcomplete = false;
            if (gameover)
            {
                resetGame();
            }
        }

        public void resetGame()
        {
            score = 0;
            // Assigned after score is zeroed, so both start at 0.
            scoreBeforeLevel = score;
            scoreThisLevel = 0;
            lives = 3;
            gameover = false;
            newGameSelected = false;
        }
    }
}
