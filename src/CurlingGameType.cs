/*
 * Applies the curling match rules on top of CMatchController: it sequences rounds and throws,
 * decides who scores and how much, and keeps per-player scores. StartMatch leads to StartRound,
 * which shows the set goal and then calls StartThrow. StartThrow announces the turn and hands
 * control to match.StartThrow once the text is dismissed. When the stones come to rest,
 * OnThrowFinished applies the free guard zone rule and updates the markers. It then either passes
 * the throw to the other player or, once both players have thrown every stone, adds the round's
 * points and starts a new round, set or game end. Scoring reads match.thrown, and score is indexed
 * by playerTag 0 or 1.
 */
using UnityEngine;
using System.Collections.Generic;

//! game type specific rules are presented here
public class CurlingGameType : MonoBehaviour {
    MatchUI ui;
    CMatchController match;

    /// <summary>
    /// points counts the current set and is reset when a set is won; totalPoints accumulates across
    /// the match; setsPoints counts sets won.
    /// </summary>
    public struct Score {
        public int points;
        public int totalPoints;
        public int setsPoints;
    }

    public int activePlayerTag = 0; //the tag of the player that is about to throw next
    public int guardStones = 4;
    public int numStonesInGame = 6;
    public int numPointsToWin = 8;
    public int numLegsInMatch = 1;

    //match specific variables
    public Score[] score = new Score[2];

    public void Init(CMatchController match)
    {
        this.ui = match.ui;
        this.match = match;
    }

    public void StartMatch(int activePlayerTag)
    {
        this.activePlayerTag = activePlayerTag;
        StartRound(activePlayerTag);
    }

    //function that starts a round, prepares UI
    void StartRound(int activePlayerTag){
        this.activePlayerTag = activePlayerTag;

        foreach (CPlayerBase player in match.players) {
            ui.ResetBalls(numStonesInGame);
        }

        match.StartRound();

        // With the default values this reads "1 set, 8 points to win set!".
        string toShow = numLegsInMatch.ToString()+((numLegsInMatch != 1) ? " sets, " : " set, ");
        toShow += numPointsToWin.ToString()+((numPointsToWin != 1) ? " points " : " point ")+"to win set!";
        ui.showText(toShow, delegate()
        {
            StartThrow(activePlayerTag);
        });
        
    }

    void StartThrow(int activePlayerTag) {
        Debug.Log("StartThrow");
        Debug.Log(activePlayerTag);
        this.activePlayerTag = activePlayerTag;

        ui.SetActivePlayer(activePlayerTag);

        CMatchParameters.CMatchParams mp = CMatchParameters.InitParameters;
        // Tag 0 is the local player ("Your Turn!") except in pass-to-play mode, where both players
        // are named.
        string toShow = (activePlayerTag == 0) ? ((mp.gameMode == MatchType.GameModePassToPlay ? mp.player1Name + "'s" : "Your"))+" Turn!" : mp.player2Name + "'s Turn!";

        ui.showText(toShow, delegate()
        {
            match.StartThrow(activePlayerTag);
            // Stones left for this player, e.g. 6 per player minus 2 already thrown shows 4.
            ui.SetBallsCount(activePlayerTag, numStonesInGame - ThrownStonesFromPlayer(activePlayerTag));
        });
    }

    //when the throw is finished (all the stone have stoped moving)
    public void OnThrowFinished(CStone lastStone) {
        //check free guard zone rule
        if(match.thrown.Count <= guardStones) {
            // While at most guardStones stones have been thrown, knocking an earlier stone out of
            // play from the free guard zone undoes the throw: every thrown stone returns to its
            // previous state and the last stone is removed, and the break applies this penalty at
            // most once.
            foreach(CStone stone in match.thrown) {
                if(stone == lastStone) {
                    continue;
                }
                if(stone.previousState.isInGame && !stone.isInGame && CCourt.IsInFreeGuardZone(stone.previousState.position)) {
                    Debug.Log("Free guard zone rule");
                    foreach(CStone s in match.thrown) {
                        s.ReturnToPreviousState();
                    }
                    lastStone.RemoveFromPlay();
                    break;
                }
            }
        }

        //update markers
        UpdateStoneMarkers(ClosestScoringStone());

        // Both players have thrown all their stones once the count reaches twice numStonesInGame,
        // 12 with the defaults.
        bool noLeftStones = match.thrown.Count >= numStonesInGame * 2;

        if (noLeftStones) {
            CStone closest = ClosestScoringStone();
            // The scoring player throws first next round; with no scorer the turn passes from the
            // last thrower as usual.
            int newActivePlayer = closest != null ? closest.playerTag : match.OtherPlayerTag(lastStone.playerTag);

            if(closest != null) {
                score[closest.playerTag].points += PointsInGame();
                score[closest.playerTag].totalPoints += PointsInGame();
            }
            UpdateFinalScores();

            // Round points are added before the text appears; the set check runs only after it is
            // dismissed.
            ui.showText(score[0].points + " - " + score[1].points, delegate()
            {
                ui.marker.Hide(true);
                if(IsLegWon()) {
                    OnLegWon(newActivePlayer);
                }
                else {
                    StartRound(newActivePlayer);
                }
            });

        } else {
            //change active players    
            int activePlayerTag = match.OtherPlayerTag(lastStone.playerTag);
            this.StartThrow(activePlayerTag);
        }
    }

    public void OnStonesNotStill() {
        UpdateScoresAndUI();
    }

    public void UpdateFinalScores() {
        for(int i = 0; i < match.players.Count; i++) {
            ui.SetScoresFinal(i, score[i]);
        }
    }

    /// <summary>
    /// Used while stones are moving: the leader gets its pending points as the third SetScores
    /// argument and the other player gets 0.
    /// </summary>
    public void UpdateScoresAndUI() {
        CStone closest = ClosestScoringStone();

        if(closest == null) {
            ui.marker.Hide(true);
            ui.SetScores(0, score[0].points, 0);
            ui.SetScores(1, score[1].points, 0);
        }
        else {
            ui.marker.Hide(false);
            CStone cloesestOther = ClosestScoringStoneFromPlayer(match.OtherPlayerTag(closest.playerTag));

            // Without an opponent stone in the house the threshold is houseRadius + stoneRadius,
            // so the marker distance becomes houseRadius.
            float distToCenter = cloesestOther == null ? CCourt.houseRadius + CCourt.stoneRadius : CCourt.DistanceToCenter(cloesestOther.position);
            ui.marker.SetDistance(distToCenter - CCourt.stoneRadius);
            ui.marker.SetColor(match.players[closest.playerTag].playerColor);
            ui.SetScores(closest.playerTag, score[closest.playerTag].points, PointsInGame());
            ui.SetScores(match.OtherPlayerTag(closest.playerTag), score[match.OtherPlayerTag(closest.playerTag)].points, 0);
        }
    
        UpdateStoneMarkers(closest);
    }

    /// <summary>
    /// Shows an arrow on each stone that currently counts, by the same rule as PointsInGame, and
    /// hides every other arrow.
    /// </summary>
    private void UpdateStoneMarkers(CStone closest) {
        if(closest == null) {
            foreach (CStone stone in match.thrown) {
                stone.arrow.gameObject.SetActive(false);
            }
            return;
        }
        CStone cloesestOther = ClosestScoringStoneFromPlayer(match.OtherPlayerTag(closest.playerTag));
        float distToCenter = cloesestOther == null ? CCourt.houseRadius + CCourt.stoneRadius : CCourt.DistanceToCenter(cloesestOther.position);

        foreach (CStone stone in match.thrown) {
            if(!stone.isInGame || !CCourt.IsInHouse(stone.position) || stone.playerTag != closest.playerTag) {
                stone.arrow.gameObject.SetActive(false);
                continue;
            }

            if (closest == null || CCourt.DistanceToCenter(stone.position) < distToCenter) {
                stone.arrow.gameObject.SetActive(true);
            }
            else {
                stone.arrow.gameObject.SetActive(false);
            }
        }
    }



    /// <summary>
    /// Only stones in play and in the house compete; on equal distances the earliest one in
    /// match.thrown is kept because the comparison is strict.
    /// </summary>
    public CStone ClosestScoringStone() {
        CStone closest = null;
        float distance = 0;
        foreach (CStone stone in match.thrown) {
            if(!stone.isInGame || !CCourt.IsInHouse(stone.position)){
                continue;
            }
            float distToCenter = CCourt.DistanceToCenter(stone.position);
            if (closest == null || distToCenter < distance) {
                closest = stone;
                distance = distToCenter;
            }
        }
        return closest;
    }

    public CStone ClosestScoringStoneFromPlayer(int player) {
        float distance = 0;
        CStone closest = null;

        foreach (CStone stone in match.thrown) {
            if(!stone.isInGame || !CCourt.IsInHouse(stone.position) || stone.playerTag != player){
                continue;
            }
            float distToCenter = CCourt.DistanceToCenter(stone.position);
            if (closest == null || distToCenter < distance) {
                closest = stone;
                distance = distToCenter;
            }
        }
        return closest;
    }

    /// <summary>
    /// Counts the leading player's house stones that are strictly closer to the center than the
    /// opponent's nearest house stone. Example: leader stones at 0.5 and 1.2 with the opponent's
    /// nearest at 1.0 give 1 point. With no opponent stone in the house, every leader stone in the
    /// house counts.
    /// </summary>
    public int PointsInGame() {
        CStone closest = ClosestScoringStone();
        if (closest == null) {
            return 0;
        }

        CStone cloesestOther = ClosestScoringStoneFromPlayer(match.OtherPlayerTag(closest.playerTag));

        float distToCenter = cloesestOther == null ? CCourt.houseRadius + CCourt.stoneRadius : CCourt.DistanceToCenter(cloesestOther.position);

        int points = 0;
        foreach (CStone stone in match.thrown) {
            if(!stone.isInGame || !CCourt.IsInHouse(stone.position) || stone.playerTag != closest.playerTag){
                continue;
            }

            if (closest == null || CCourt.DistanceToCenter(stone.position) < distToCenter) {
                points++;
            }
        }
        return points;
    }

    /// <summary>
    /// Returns the stones PointsInGame counts, or an empty list when no stone is in the house.
    /// </summary>
    public List<CStone> ScoringStones() {
        List<CStone> result = new List<CStone>();

        CStone closest = ClosestScoringStone();
        if(closest == null) {
            return result;
        }

        CStone cloesestOther = ClosestScoringStoneFromPlayer(match.OtherPlayerTag(closest.playerTag));
        float distToCenter = cloesestOther == null ? CCourt.houseRadius + CCourt.stoneRadius : CCourt.DistanceToCenter(cloesestOther.position);
        foreach (CStone stone in match.thrown) {
            if(!stone.isInGame || !CCourt.IsInHouse(stone.position) || stone.playerTag != closest.playerTag){
                continue;
            }

            if (closest == null || CCourt.DistanceToCenter(stone.position) < distToCenter) {
                result.Add(stone);
            }
        }
        return result;
    }

    public int ThrownStonesFromPlayer(int playerTag) {
        int result = 0;
        foreach(CStone stone in match.thrown) {
            if(stone.playerTag == playerTag) {
                result++;
            }
        } 
        return result;
    }

    public int GetNumPointsToWin() {
        return numPointsToWin;
    }

    public int GetLegs() {
        return numLegsInMatch;
    }

    /// <summary>
    /// True once any player's won sets reach numLegsInMatch.
    /// </summary>
    public bool IsGameWon() {
        foreach(Score s in score) {
            if(s.setsPoints >= numLegsInMatch) {
                return true;
            }
        }
        return false;
    }

    bool IsLegWon() {
        foreach(Score s in score) {
            if(s.points >= numPointsToWin) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the lowest tag that has won enough sets, or -1 if none has.
    /// </summary>
    public int GetWinnerTag() {
        for(int i = 0; i < score.Length; i++) {
            var s = score[i];
            if(s.setsPoints >= numLegsInMatch) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Like GetWinnerTag, but compares the current set's points with numPointsToWin.
    /// </summary>
    int GetSetWinnerTag() {
        for(int i = 0; i < score.Length; i++) {
            var s = score[i];
            if(s.points >= numPointsToWin) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Positive when player 0 has scored more over the whole match.
    /// </summary>
    public int GetTotalPointsDifference() {
        return score[0].totalPoints - score[1].totalPoints;
    }

    /// <summary>
    /// Reached only after IsLegWon returned true, so GetSetWinnerTag finds a winner here; set
    /// points reset for both players while totalPoints carry over.
    /// </summary>
    void OnLegWon(int newActivePlayer) {
        int legWinnerTag = GetSetWinnerTag();
        score[legWinnerTag].setsPoints++;
        score[0].points = 0;
        score[1].points = 0;

        UpdateFinalScores();

        ui.showText("Sets: "+score[0].setsPoints+" - "+score[1].setsPoints, delegate()
        {
            ui.marker.Hide(true);
            if(IsGameWon()) {
                // OnGameWon receives true when player 0 is the winner.
                match.OnGameWon(GetWinnerTag() == 0);
            }
            else {
                StartRound(newActivePlayer);
            }
        });
    }

}
