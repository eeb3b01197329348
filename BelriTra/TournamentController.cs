/*
 * Keeps a tournament view in step with an `ITournament` model and the game server. `Initialize`
 * subscribes to the model's Updated, Started and Finished events and to the view's timer events,
 * then draws the current state. Server data is fetched on four occasions: every 15 seconds, on
 * resume, every 2 seconds while the view's timer reads zero, and after a win. Every fetch is
 * passed to `FromJson`. Each model event restarts one shared coroutine that first loads missing
 * Facebook photos and then redraws the leaderboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation;


namespace BelriTra
{
    public class TournamentController : MonoBehaviour, ITournamentController
    {
        /// <summary>
        /// Seconds between periodic refreshes, counted by `_timeFromLastUpdate` in `Update`.
        /// </summary>
        private const float _intervalUpdateTournament = 15.0f;

        private ITournament _slotTournament;
        private IServerApi _serverApi;
        private IFacebookApi _fbApi;

        private TournamentView _tournamentView;
        private float _timeFromLastUpdate;
        /// <summary>
        /// Non-null while a win is being reported; view refreshes are skipped during that time.
        /// </summary>
        private Coroutine _opUpdatePlayerPoints;
        private int _userId;
        /// <summary>
        /// Handle of the polling loop started when the view's timer hits zero; it guards against a
        /// second loop.
        /// </summary>
        private Coroutine _opUpdateOnTimeZero;
        /// <summary>
        /// The one running redraw coroutine; each new model event stops it before starting a fresh
        /// one.
        /// </summary>
        private Coroutine _opUpdateTournamentView;
        

        public TournamentController()
        {
        }

        /// <summary>
        /// Must run before the first 15-second refresh, since `Update` then reads `_slotTournament`
        /// and `_serverApi`. Without a `TournamentView` on the same object, model events are still
        /// hooked, but no timer events or initial draw happen.
        /// </summary>
        public void Initialize(ITournament slotTournament, IServerApi serverApi, IFacebookApi fbApi, int userId)
        {
            _slotTournament = slotTournament;
            _serverApi = serverApi;
            _fbApi = fbApi;
            _tournamentView = gameObject.GetComponent<TournamentView>();
            _userId = userId;

            _slotTournament.Updated += SlotTournamentUpdated;
            _slotTournament.Started += SlotTournamentStarted;
            _slotTournament.Finished += SlotTournamentFinished;

            if (_tournamentView != null)
            {
                _tournamentView.TimerZero += OnTimerZero;
                _tournamentView.TimerNonZero += OnTimerNonZero;

                if (_slotTournament.IsActive == true)
                {
                    SlotTournamentStarted(this, EventArgs.Empty);
                }
                else
                {
                    SlotTournamentFinished(this, new TournamentEventArgs());
                }
            }
        }

        public void UpdateTournament(long winAmount)
        {
            // A new call replaces the handle without stopping the earlier coroutine; whichever
            // finishes first clears it. Without a win nothing is sent, so no handle is kept.
            if (winAmount > 0)
            {
                _opUpdatePlayerPoints = StartCoroutine(UpdatePlayerPointsTournamentInternal(winAmount));
            }
        }

        public void UpdateTournament()
        {
        }

        private void Update()
        {
            _timeFromLastUpdate += Time.deltaTime;

            if (_timeFromLastUpdate >= _intervalUpdateTournament)
            {
                // The refresh coroutine resets `_timeFromLastUpdate` before its first yield, so
                // this fires once per interval. At about 0.016 s per frame that is roughly every
                // 938 frames.
                UpdateTournamentView();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Refreshes on resume, not on pause.
            if (!pauseStatus)
            {
                UpdateTournamentView();
            }
        }

        private IEnumerator UpdatePlayerPointsTournamentInternal(long winAmount)
        {
            if (winAmount > 0)
            {
                IServerRequest<string> update = _serverApi.UpdateTournament(_slotTournament.MiniGameId, winAmount);
                yield return update.WaitHandle;
                if (update.IsCompletedSuccessfully)
                {
                    _slotTournament.FromJson(update.Result);
                }
            }

            // Cleared when the request ends, whether or not it succeeded, so refreshes can resume.
            _opUpdatePlayerPoints = null;
        }

        private IEnumerator UpdateTournamentViewInternal()
        {
            // The reset comes before the busy check, so a skipped refresh still postpones the next
            // periodic one by a full interval.
            _timeFromLastUpdate = 0;

            if (_opUpdatePlayerPoints != null)
                yield break;

            IServerRequest<string> info = _serverApi.GetTournamentInfo(_slotTournament.MiniGameId);
            yield return info.WaitHandle;
            if (info.IsCompletedSuccessfully)
            {
                _slotTournament.FromJson(info.Result);
            }
        }

        private void SlotTournamentUpdated(object sender, EventArgs e)
        {
            // New data has just arrived, so the periodic refresh timer restarts.
            _timeFromLastUpdate = 0;

            if (_opUpdateTournamentView != null)
            {
                StopCoroutine(_opUpdateTournamentView);
            }

            _opUpdateTournamentView = StartCoroutine(SlotTournamentUpdatedInternal());
        }

        private void SlotTournamentStarted(object sender, EventArgs e)
        {
            _timeFromLastUpdate = 0;

            if (_opUpdateTournamentView != null)
            {
                StopCoroutine(_opUpdateTournamentView);
            }

            _opUpdateTournamentView = StartCoroutine(SlotTournamentStartedInternal());
        }

        private void SlotTournamentFinished(object sender, TournamentEventArgs e)
        {
            _timeFromLastUpdate = 0;

            if (_opUpdateTournamentView != null)
            {
                StopCoroutine(_opUpdateTournamentView);
            }

            _opUpdateTournamentView = StartCoroutine(SlotTournamentFinishedInternal());
        }

        private IEnumerator SlotTournamentUpdatedInternal()
        {
            if (_tournamentView != null)
            {
                yield return StartCoroutine(GetFBProfilePictures(_slotTournament.Leaderboard));
                _tournamentView.PrizePool = _slotTournament.PrizePool;
                _tournamentView.UpdateLeaderboard(_slotTournament.Leaderboard, _slotTournament.Winners, _slotTournament.TimeRemaining, _userId);
            }
            _opUpdateTournamentView = null;
        }

        private IEnumerator SlotTournamentStartedInternal()
        {
            if (_tournamentView != null)
            {
                yield return StartCoroutine(GetFBProfilePictures(_slotTournament.Leaderboard));
                _tournamentView.StartTournament(_slotTournament.PrizePool);
                _tournamentView.UpdateLeaderboard(_slotTournament.Leaderboard, _slotTournament.Winners, _slotTournament.TimeRemaining, _userId);
            }
            _opUpdateTournamentView = null;
        }

        private IEnumerator SlotTournamentFinishedInternal()
        {
            if (_tournamentView != null)
            {
                yield return StartCoroutine(GetFBProfilePictures(_slotTournament.Leaderboard));
                _tournamentView.FinishTournament();
                _tournamentView.UpdateLeaderboard(_slotTournament.Leaderboard, _slotTournament.Winners, _slotTournament.TimeRemaining, _userId);
            }
            _opUpdateTournamentView = null;
        }

        private void UpdateTournamentView()
        {
            StartCoroutine(UpdateTournamentViewInternal());
        }

        private void OnTimerZero(object sender, EventArgs e)
        {
            if (_opUpdateOnTimeZero == null)
            {
                _opUpdateOnTimeZero = StartCoroutine(OnTimerZeroInternal());
            }
        }

        /// <summary>
        /// Runs until `OnTimerNonZero` stops it. Each pass waits for a full refresh and then 2
        /// seconds.
        /// </summary>
        private IEnumerator OnTimerZeroInternal()
        {
            while (true)
            {
                yield return StartCoroutine(UpdateTournamentViewInternal());
                yield return new WaitForSeconds(2);
            }
        }

        private void OnTimerNonZero(object sender, EventArgs e)
        {
            if (_opUpdateOnTimeZero != null)
            {
                StopCoroutine(_opUpdateOnTimeZero);
                _opUpdateOnTimeZero = null;
            }
        }

        /// <summary>
        /// Requests photos one at a time, only for entries with a Facebook ID not already cached.
        /// `SaveProfilePhoto` fills the cache as each request completes.
        /// </summary>
        private IEnumerator GetFBProfilePictures(ILeaderboard leaderboard)
        {
            var photos = _tournamentView.FBProfilePictures;
            foreach (var item in leaderboard)
            {
                if (!string.IsNullOrEmpty(item.FacebookId) && !photos.ContainsKey(item.FacebookId))
                {
                    var opGetProfilePhoto = _fbApi.GetProfilePhoto(item.FacebookId, SaveProfilePhoto);
                    yield return opGetProfilePhoto.WaitHandle;
                }
            }

            yield return null;
        }

        private void SaveProfilePhoto(string facebookId, Texture2D photo)
        {
            if (_tournamentView != null)
            {
                var photos = _tournamentView.FBProfilePictures;

                // The sprite covers the whole texture with a centred pivot, replacing any earlier
                // sprite for that ID.
                photos[facebookId] = Sprite.Create(
                    photo,
                    new Rect(0, 0, photo.width, photo.height),
                    new Vector2(0.5f, 0.5f));
            }
        }
    }
}
