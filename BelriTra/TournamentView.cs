/*
 * Drives a tournament panel with two states. StartTournament shows the active status and the
 * prize, and FinishTournament switches to the paused status. UpdateLeaderboard redraws the rows
 * and restarts a countdown on whichever status is visible. Rows are clones of named children of a
 * prefab, chosen by whether an entry is the player and whether its rank is within the winner
 * count. Avatars come either from the bot sprites or from a Facebook picture dictionary that
 * callers fill through FBProfilePictures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

namespace BelriTra
{
    public class TournamentView : MonoBehaviour
    {
        /// <summary>
        /// The first limit caps the rows around the player while the tournament is active; the
        /// second caps the winner rows shown while paused.
        /// </summary>
        private const int _maxLeaderboardItemCount = 5;
        private const int _maxWinnerItemCount = 3;
        /// <summary>
        /// The first six names are child names in _leaderboardItemsPrefab, one per kind of row. The
        /// slash-separated values are paths searched inside a cloned row.
        /// </summary>
        private const string _leaderboardItemGoName = "Item";
        private const string _leaderboardPlayerGoName = "Player";
        private const string _leaderboardPlayerWinnerGoName = "PlayerWinner";
        private const string _leaderboardItemWinnerGoName = "ItemWinner";
        private const string _leaderboardWinnerGoldGoName = "WinnerGold";
        private const string _leaderboardWinnerGoName = "Winner";
        private const string _leaderboardRankValueGoName = "Text/Rank";
        private const string _leaderboardPointsGoName = "Text/Score";
        private const string _leaderboardRewardGoName = "Text/Reward";
        private const string _leaderboardPhotoGoName = "Avatar/Picture";

        private const string _congratulationsMessageFormat = "You won {0} coins for finishing in #{1} place";

        [SerializeField]
        private Transform _leaderboardItemsPrefab;

        [SerializeField]
        private Transform _status;

        [SerializeField]
        private Transform _leaderboard;

        [SerializeField]
        private Text _activeTimer;

        [SerializeField]
        private Text _pauseTimer;

        [SerializeField]
        private Transform _activeStatus;

        [SerializeField]
        private Transform _pauseStatus;

        [SerializeField]
        private Text _prize;

        [SerializeField]
        private Sprite[] _botProfilePictures;

        /// <summary>
        /// Keyed by Facebook id; filled from outside through FBProfilePictures and only read here,
        /// in GetAvatar.
        /// </summary>
        private Dictionary<string, Sprite> _fbProfilePictures = new Dictionary<string, Sprite>();

        /// <summary>
        /// Holds the single running countdown so that UpdateLeaderboard can stop it before starting
        /// another.
        /// </summary>
        private Coroutine _timerAction;

        /// <summary>
        /// Gets or sets the prize pool.
        /// </summary>
        public long PrizePool
        {
            get
            {
                long pool = 0;
                // Reading back depends on the text the setter wrote: the spaces are removed and
                // the current culture's group separators accepted; text that fails to parse gives 0.
                long.TryParse(_prize.text.Trim().Replace(" ", string.Empty), NumberStyles.Number, NumberFormatInfo.CurrentInfo, out pool);
                return pool;
            }
            set
            {
                // Formats with the current culture's group separators, then turns commas into
                // spaces. For example, 1234567 becomes "1 234 567" under a culture that groups
                // with commas.
                _prize.text = string.Format("{0:n0}", value).Replace(",", " ");
            }
        }

        /// <summary>
        /// Occurs when timer is zero.
        /// </summary>
        public event EventHandler TimerZero;

         /// <summary>
        /// Occurs when timer is not zero.
        /// </summary>
        public event EventHandler TimerNonZero;

        /// <summary>
        /// Gets the facebook profile pictures.
        /// </summary>
        public Dictionary<string, Sprite> FBProfilePictures
        {
            get
            {
                return _fbProfilePictures;
            }
        }

        public void StartTournament(long prize)
        {
            // Hides every status child and destroys the rows, so whatever FinishTournament left
            // visible is reset.
            ClearTournamentStatus();
            ClearTournamentLeaderboard();

            if (_activeStatus != null)
            {
                _activeStatus.gameObject.SetActive(true);
            }

            PrizePool = prize;
        }

        /// <summary>
        /// Clears the rows and stops any running countdown. It then starts a new countdown on the
        /// visible status's timer and rebuilds the rows for that status. If neither status object
        /// is active, only the clearing happens.
        /// </summary>
        public void UpdateLeaderboard(ILeaderboard leaderboard, int winnersCount, TimeSpan time, int userId)
        {
            ClearTournamentLeaderboard();

            if (_timerAction != null)
            {
                StopCoroutine(_timerAction);
            }

            if (_activeStatus.gameObject.activeSelf)
            {
                _timerAction = StartCoroutine(TimerAction(_activeTimer, time));
                SetCurrentLeaderboard(leaderboard, winnersCount, userId);
            }
            else if (_pauseStatus.gameObject.activeSelf)
            {
                _timerAction = StartCoroutine(TimerAction(_pauseTimer, time));

                // While paused, at most three rows are built in leaderboard order. Entries whose
                // rank is within winnersCount use the gold winner template.
                for (int i = 0; i < leaderboard.Count; i++)
                {
                    // The count starts at zero because ClearTournamentLeaderboard detached the old
                    // rows at the top of this method.
                    if (_leaderboard.childCount >= _maxWinnerItemCount)
                    {
                        break;
                    }

                    if (_pauseStatus.gameObject.activeSelf)
                    {

                        string name = _leaderboardWinnerGoName;
                        if (leaderboard[i].Rank <= winnersCount)
                        {
                            name = _leaderboardWinnerGoldGoName;
                        }
                        // A missing template skips the entry without adding a child, so that entry
                        // does not count toward the three-row cap.
                        if (_leaderboardItemsPrefab.FindChild(name) != null)
                        {
                            GameObject itemContainer = Instantiate(_leaderboardItemsPrefab.FindChild(name).gameObject);
                            itemContainer.transform.SetParent(_leaderboard, false);
                            Transform rankTransform = itemContainer.transform.Find(_leaderboardRankValueGoName);
                            if (rankTransform != null)
                            {
                                rankTransform.GetComponent<Text>().text = leaderboard[i].Rank.ToString();
                            }

                            Transform rewardTransform = itemContainer.transform.Find(_leaderboardRewardGoName);
                            if (rewardTransform != null)
                            {
                                rewardTransform.GetComponent<Text>().text = string.Format("{0:n0}", leaderboard[i].Reward).Replace(",", " ");
                            }

                            Transform photoTransform = itemContainer.transform.Find(_leaderboardPhotoGoName);
                            if (photoTransform != null)
                            {
                                // GetAvatar can return null; the image then keeps the sprite from
                                // the template.
                                Sprite sprite = GetAvatar(leaderboard[i]);
                                if (sprite != null)
                                {
                                    photoTransform.GetComponent<Image>().sprite = sprite;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void FinishTournament()
        {
            ClearTournamentStatus();
            ClearTournamentLeaderboard();

            if (_pauseStatus != null)
            {
                _pauseStatus.gameObject.SetActive(true);
            }
        }

        private void ClearTournamentStatus()
        {
            // Enumerating a Transform visits its direct children.
            foreach (Transform status in _status)
            {
                status.gameObject.SetActive(false);
            }
        }

        private void ClearTournamentLeaderboard()
        {
            foreach (Transform item in _leaderboard)
            {
                Destroy(item.gameObject);
            }

            // Destroy takes effect only at the end of the frame, so the children are detached now
            // as well. Otherwise childCount would still include them, and the row caps in the
            // builders would stop early.
            _leaderboard.DetachChildren();
        }

        /// <summary>
        /// Counts down by each frame's Time.deltaTime and shows only minutes and seconds, so
        /// 1:05:30 reads as "05:30". TimerNonZero is raised on every frame while time remains, and
        /// TimerZero is raised once at the end.
        /// </summary>
        private IEnumerator TimerAction(Text timer, TimeSpan startTime)
        {
            TimeSpan time = startTime;
            // A start time of zero or less skips the loop, so TimerNonZero is never raised and
            // TimerZero fires during StartCoroutine itself.
            while (time.TotalMilliseconds > 0)
            {
                if (TimerNonZero != null)
                {
                    TimerNonZero(this, EventArgs.Empty);
                }

                if (timer != null)
                {
                    timer.text = string.Format("{0}:{1}", time.Minutes.ToString("D2"), time.Seconds.ToString("D2"));
                }

                // Waits a frame before subtracting, so the first display shows the full start
                // time.
                yield return null;

                time = time.Subtract(TimeSpan.FromSeconds(Time.deltaTime));
            }

            if (timer != null)
            {
                timer.text = "00:00";
            }

            if (TimerZero != null)
            {
                TimerZero(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds up to five rows centred on the player. A player not on the leaderboard is placed
        /// one past its end, with rank one above the last entry (rank 1 on an empty leaderboard) and
        /// no score.
        /// </summary>
        private void SetCurrentLeaderboard(ILeaderboard leaderboard, int winnersCount, int userId)
        {
            // These are the defaults for a player who is not on the leaderboard. For example, 7
            // entries with a last rank of 7 give position 8, rank 8 and totalCount 8.
            int position = leaderboard.Count + 1;
            int rank = leaderboard.Count > 0 ? leaderboard[leaderboard.Count - 1].Rank + 1 : 1;
            int totalCount = position;
            for (int i = 0; i < leaderboard.Count; i++)
            {
                if (leaderboard[i].UserId == userId)
                {
                    position = i + 1;
                    rank = leaderboard[i].Rank;
                    totalCount = leaderboard.Count;
                    break;
                }
            }

            // Starts two rows above the player, because 5 / 2.0 = 2.5 floors to 2. Position 8
            // therefore gives from = 6.
            var from = position - Mathf.FloorToInt((float)(_maxLeaderboardItemCount / 2.0));
            for (int i = from; i < (leaderboard.Count + _maxLeaderboardItemCount); i++)
            {
                if (_leaderboard.childCount >= _maxLeaderboardItemCount)
                {
                    break;
                }

                if (i < 1)
                {
                    continue;
                }

                int fromCount = i;
                // Past totalCount the loop walks back above from instead, so a player near the
                // bottom still gets five rows. For example, with 10 entries and the player at 9,
                // from = 7, rows 7 to 10 are built, then i = 11 maps to row 6. A fromCount below 1
                // means no rows remain above.
                if (i > totalCount)
                {
                    fromCount = from - (i - totalCount);
                    if (fromCount < 1)
                    {
                        break;
                    }
                }

                string name = _leaderboardItemGoName;
                // The player's row uses the player template, or its winner variant when the rank
                // is within winnersCount. Other rows pick the winner template by their own rank.
                if (fromCount == position)
                {
                    name = _leaderboardPlayerGoName;
                    if (rank <= winnersCount)
                    {
                        name = _leaderboardPlayerWinnerGoName;
                    }
                }
                else if (leaderboard[fromCount - 1].Rank <= winnersCount)
                {
                    name = _leaderboardItemWinnerGoName;
                }

                if (_leaderboardItemsPrefab.FindChild(name) != null)
                {
                    GameObject itemContainer = Instantiate(_leaderboardItemsPrefab.FindChild(name).gameObject);
                    itemContainer.transform.SetParent(_leaderboard, false);
                    Transform rankTransform = itemContainer.transform.Find(_leaderboardRankValueGoName);
                    if (rankTransform != null)
                    {
                        // fromCount passes the list end only for an absent player's extra row.
                        // That row shows the computed rank, 0 points and the template's picture.
                        if (fromCount <= leaderboard.Count)
                        {
                            rankTransform.GetComponent<Text>().text = leaderboard[fromCount - 1].Rank.ToString();
                        }
                        else
                        {
                            rankTransform.GetComponent<Text>().text = rank.ToString();
                        }
                    }

                    Transform pointsTransform = itemContainer.transform.Find(_leaderboardPointsGoName);
                    if (pointsTransform != null)
                    {
                        if (fromCount <= leaderboard.Count)
                        {
                            pointsTransform.GetComponent<Text>().text = string.Format("{0:n0}", leaderboard[fromCount - 1].TournamentPoints).Replace(",", " ");
                        }
                        else
                        {
                            pointsTransform.GetComponent<Text>().text = "0";
                        }
                    }

                    Transform photoTransform = itemContainer.transform.Find(_leaderboardPhotoGoName);
                    if (photoTransform != null && fromCount <= leaderboard.Count)
                    {
                        Sprite sprite = GetAvatar(leaderboard[fromCount - 1]);
                        if (sprite != null)
                        {
                            photoTransform.GetComponent<Image>().sprite = sprite;
                        }
                    }

                    // Rows reached by walking back above from are put first, each ahead of the one
                    // added before it. So rows 5 then 4 end up ordered 4, 5, ahead of rows 6 to 8.
                    if (fromCount >= from)
                    {
                        itemContainer.transform.SetSiblingIndex(fromCount - 1);
                    }
                    else
                    {
                        itemContainer.transform.SetAsFirstSibling(); 
                    }
                }
            }
        }

        /// <summary>
        /// Bots get a sprite picked by user id modulo the sprite count; for example, id 13 with 4
        /// sprites takes index 1. Other players get their cached Facebook picture, or null when
        /// none is stored.
        /// </summary>
        private Sprite GetAvatar(ILeaderboardItem item)
        {
            Sprite sprite = null;
            if (item.IsBot)
            {
                sprite = _botProfilePictures[item.UserId % _botProfilePictures.Length];
            }
            else if (!string.IsNullOrEmpty(item.FacebookId) && _fbProfilePictures.ContainsKey(item.FacebookId))
            {
                sprite = _fbProfilePictures[item.FacebookId];
            }

            return sprite;
        }
    }
}
