/*
 * Serializable records for leaderboard data: HighScore holds one player's id, rank number, name,
 * scores, block flag and currency, and HighScoreResult wraps an array of them under results
 * because JsonUtility parses only a top-level object, not a bare array.
 */
using System;

namespace Assets.Scripts
{
    [Serializable]
    public class HighScore
    {
        public string id;
        public int number;
        public string name;
        public int score;
        public bool block;
        public string currency;

        public int sessionScore;
        public int monthlyScore;

        public HighScore(string id, int number, string name, int score, bool block, string currency)
        {
            this.id = id;
            this.number = number;
            this.name = name;
            this.score = score;
            this.block = block;
            this.currency = currency;
        }
    }

    [Serializable]
    public class HighScoreResult
    {
        public HighScore[] results;
    }
}
