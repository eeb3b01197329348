/*
 * Runs the bonus wheel screen: Initialize slides the wheel graphics in from above while the slot
 * graphics slide down by the same canvas height, then raises the lower HUD, and Close plays the
 * same moves in reverse. BonusWheelViewRoot and SlotViewRoot must be assigned before Initialize,
 * and Close reuses the scale factor that Initialize stored. PrevBonusWheel plays an intro built
 * from named children of the intro animation object (sun, message, spin, arrows), using linear
 * move and scale coroutines and a shine sweep on a per-image material copy. The bet, multiplier
 * and win labels are written as grouped numbers and read back by parsing the text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PrineFen.Foundation;

namespace BelriTra
{
  /// <summary>
  /// Представление для бонусного колеса.
  /// </summary>
  public sealed class BonusWheelSubstateView : RalteroStateView
  {
    #region Fields (SerializeField)
    /// <summary>
    /// Хэдир.
    /// </summary>
    [SerializeField]
    GameObject _lowerHud;

    /// <summary>
    /// Ставка на линию.
    /// </summary>
    [SerializeField]
    Text _lineBet;

    /// <summary>
    /// Множитель для ставки на линию.
    /// </summary>
    [SerializeField]
    Text _multiplier;

    /// <summary>
    /// Приобретения.
    /// </summary>
    [SerializeField]
    Text _totalWin;

    /// <summary>
    /// Корневой объект интерфейса для игры слота.
    /// </summary>
    [SerializeField]
    GameObject _minigameLowerHud;

    /// <summary>
    /// Корневой объект графики слота в слотах.
    /// </summary>
    [SerializeField]
    GameObject _slotRoot;

    /// <summary>
    /// Корневой объект интерфейса.
    /// </summary>
    [SerializeField]
    GameObject _hudRoot;

    /// <summary>
    /// Анимация предыдущего бонусного колеса.
    /// </summary>
    [SerializeField]
    Transform _animationPrevBonusWheel;

    /// <summary>
    /// Сыпятся монетки после викторины.
    /// </summary>
    [SerializeField]
    GameObject _coinsFireworkRoot;

    /// <summary>
    /// Материал для UI.
    /// </summary>
    [SerializeField]
    Material _shineMaterial;

    /// <summary>
    /// Indicator for a line bet multiplier: Initialize shows it only when the multiplier is above
    /// 1, and Close hides it before the HUD slides away.
    /// </summary>
    [SerializeField]
    Transform _lineBetMultiplier;
    #endregion

    #region Fields
    /// <summary>
    /// Мемберы для бонусной викторины.
    /// </summary>
    GameObject[] _coins = new GameObject[48];

    /// <summary>
    /// Корневой объект графики бонусного колеса.
    /// </summary>
    GameObject _wheelViewRoot;

    /// <summary>
    /// Корневой объект для графики слота.
    /// </summary>
    GameObject _slotViewRoot;
    /// <summary>
    /// Handle to the endless sun rotation started by PrevBonusWheelSunBehaviour; StopPrevBonusWheel
    /// uses it to stop the rotation.
    /// </summary>
    Coroutine _rotateSun;
    /// <summary>
    /// Stored by Initialize and reused by Close, so both slide the graphics by the same scaled
    /// canvas height.
    /// </summary>
    Vector3 _slotScaleFactor;

    /// <summary>
    /// Names of children under the intro animation object, looked up with FindChild.
    /// </summary>
    const string SunGoName = "Sun";
    const string MessageGoName = "Message";
    const string Message2GoName = "Message2";
    const string SpinGoName = "Spin";
    const string ArrowsGoName = "Arrows";
    const string ShineGoName = "Shine";

    #endregion

    /// <summary>
    /// Корневой объект графики бонусного колеса.
    /// </summary>
    public GameObject BonusWheelViewRoot
    {
      // Must be set before Initialize, which activates this object and moves it.
      set { _wheelViewRoot = value; }
      get { return _wheelViewRoot; }
    }

    /// <summary>
    /// Корневой объект для графики слота.
    /// </summary>
    public GameObject SlotViewRoot
    {
      set { _slotViewRoot = value; }
      get { return _slotViewRoot; }
    }

    /// <summary>
    /// Хэдир.
    /// </summary>
    public GameObject Hud
    {
      get { return _lowerHud; }
    }

    /// <summary>
    /// Сыпятся монетки после бонусной викторины.
    /// </summary>
    public GameObject CoinsFireworkRoot
    {
      get { return _coinsFireworkRoot; }
    }

    /// <summary>
    /// Ставка.
    /// </summary>
    public long LineBetValue
    {
      get 
      { 
        long value; 
        // Removes the spaces that were inserted as group separators, then parses; for example "2
        // 000" becomes 2000. TryParse leaves 0 when the text does not parse. Initialize writes the
        // bet times the multiplier here, so this getter returns that product.
        long.TryParse(_lineBet.text.Replace(" ", string.Empty), out value);
        return value;
      }
    }

    /// <summary>
    /// Множитель.
    /// </summary>
    public int MultiplierValue
    {
      get 
      { 
        int value;
        int.TryParse(_multiplier.text.Replace(" ", string.Empty), out value);
        return value;        
      }
    }

    /// <summary>
    /// Приобретения.
    /// </summary>  
    public long TotalWinValue
    {
      get 
      { 
        long value;
        long.TryParse(_totalWin.text.Replace(" ", string.Empty), out value);
        return value;        
      }
    }

    /// <summary>
    /// Корневой объект интерфейса для игры слота.
    /// </summary>
    public GameObject MinigameLowerHud
    {
      get { return _minigameLowerHud; }
    }

    /// <summary>
    /// Анимация предыдущего бонусного колеса.
    /// </summary>
    public Transform AnimationPrevBonusWheel
    {
      get { return _animationPrevBonusWheel.transform; }
    }

    public IEnumerator Initialize(long lineBet, int lineBetMultiplier, Vector3 scaleFactor) 
    {
      _slotScaleFactor = scaleFactor;
      // The text shows the total of lineBet × lineBetMultiplier, for example 500 × 4 = 2000. Comma
      // group separators from the "n0" format are replaced with spaces, so the value getters can
      // strip them again.
      _lineBet.text = string.Format("{0:n0}", lineBet * lineBetMultiplier).Replace(",", " "); // Установить максимальную ставку.
      // A zero win hides the win label; see SetTotalWin.
      SetTotalWin(0, 0); // Начальное значение приобретений.
      _wheelViewRoot.SetActive(true);
      // Пропихивание графики.
      Canvas canvas = _slotRoot.GetComponent<Canvas>();
      // The slide distance is the slot canvas height times the vertical scale factor; for example,
      // a height of 1080 and a scale of 0.5 give 540.
      float canvasHeight = canvas.GetComponent<RectTransform>().rect.height * _slotScaleFactor.y;
      // The wheel moves from one screen height above down to the origin, while the slot moves from
      // the origin to one height below. Both take 1 second and run at the same time.
      Coroutine movingWheel = StartCoroutine(MoveTransform(_wheelViewRoot, new Vector2(0, canvasHeight), Vector2.zero, 1f));
      Coroutine movingSlot = StartCoroutine(MoveTransform(_slotViewRoot, Vector2.zero, new Vector2(0, -canvasHeight), 1f));
      // Пропихивание интерфейса.
      Canvas canvasLowerHud = _hudRoot.GetComponent<Canvas>();
      float canvasLowerHudHeight = canvasLowerHud.GetComponent<RectTransform>().rect.height;
      Coroutine movingMinigameHud = StartCoroutine(MoveRectTransform(_minigameLowerHud, Vector2.zero, new Vector2(0, -canvasLowerHudHeight), 1f));
      // The intro animation object moves down by the HUD height together with the minigame HUD,
      // but nothing waits for this move to finish.
      StartCoroutine(MoveTransform(_animationPrevBonusWheel.gameObject, Vector2.zero, new Vector2(0, -canvasLowerHudHeight), 1f));
      // Yielding a Coroutine waits until it finishes, so the lower HUD only appears after the
      // wheel, the slot and the minigame HUD have all settled.
      yield return movingWheel;
      yield return movingSlot;
      yield return movingMinigameHud;
      // Выезд хэдира.
      _lowerHud.SetActive(true);
      // The lower HUD starts one own height below its anchor and slides up to zero in 0.15 s.
      yield return StartCoroutine(MoveRectTransform(_lowerHud, new Vector2(0, -_lowerHud.GetComponent<RectTransform>().rect.height), Vector2.zero, 0.15f));
      if (lineBetMultiplier > 1)
        _lineBetMultiplier.gameObject.SetActive(true);
    }

    public void SetMultiplier(int multiplier)
    {      
      // Uses the same formatting as the other labels, so MultiplierValue can parse the text back.
      _multiplier.text = string.Format("{0:n0}", multiplier).Replace(",", " ");
    }

    public void SetTotalWin(long winAmount, float rollupTime, int intensityLevel = -1)
    {
      Color color = _totalWin.color;
      // A zero win makes the label fully transparent instead of showing "0"; any other amount
      // makes it opaque while keeping its RGB colour.
      if (winAmount == 0)
        _totalWin.color = new Color(color.r, color.g, color.b, 0);
      else
        _totalWin.color = new Color(color.r, color.g, color.b, 1);
      // The rollup settings are applied before the text is changed. GetComponentInChildren also
      // checks the label object itself.
      RollupAnimationBehaviour component = _totalWin.GetComponentInChildren<RollupAnimationBehaviour>();
      component.Delay = 0;
      component.RollupTime = rollupTime;
      component.IntensityLevel = intensityLevel;
      _totalWin.text = string.Format("{0:n0}", winAmount).Replace(",", " ");
    }

    /// <summary>
    /// Закрывает UI и графику для бонусного колеса.
    /// </summary>
    public IEnumerator Close()
    {
      // "Задвигание" графики.
      Canvas canvas = _slotRoot.GetComponent<Canvas>();
      // Relies on _slotScaleFactor from Initialize, so Close should follow a finished Initialize.
      float canvasHeight = canvas.GetComponent<RectTransform>().rect.height * _slotScaleFactor.y;
      // Reverses the Initialize moves: the wheel goes back up by one screen height and the slot
      // returns to the origin.
      Coroutine movingWheel = StartCoroutine(MoveTransform(_wheelViewRoot, Vector2.zero, new Vector2(0, canvasHeight), 1f));
      Coroutine movingSlot = StartCoroutine(MoveTransform(_slotViewRoot, new Vector2(0, -canvasHeight), Vector2.zero, 1f));
      // "Задвигание" интерфейса.
      Canvas canvasLowerHud = _hudRoot.GetComponent<Canvas>();
      float canvasLowerHudHeight = canvasLowerHud.GetComponent<RectTransform>().rect.height;
      _lineBetMultiplier.gameObject.SetActive(false);
      // The lower HUD slides down by its own height in 0.1 s. It is only deactivated after all
      // awaited moves have finished.
      Coroutine movingLowerHud = StartCoroutine(MoveRectTransform(_lowerHud, Vector2.zero, new Vector2(0, -_lowerHud.GetComponent<RectTransform>().rect.height), 0.1f));
      Coroutine movingMinigameHud = StartCoroutine(MoveRectTransform(_minigameLowerHud, new Vector2(0, -canvasLowerHudHeight), Vector2.zero, 1f));
      StartCoroutine(MoveTransform(_animationPrevBonusWheel.gameObject, new Vector2(0, -canvasLowerHudHeight), Vector2.zero, 1f));
      yield return movingWheel;
      yield return movingSlot;
      yield return movingMinigameHud;
      yield return movingLowerHud;
      _lowerHud.SetActive(false);

      foreach (GameObject item in _coins)
      {
        Destroy(item);
      }
    }

    public IEnumerator PrevBonusWheel(int lineBetMultiplier)
    {
      // Without an intro animation object, this coroutine ends at once.
      if (_animationPrevBonusWheel != null)
      {
        _animationPrevBonusWheel.gameObject.SetActive(true);
        // Hides every child first, so that each behaviour below reveals only its own part.
        for (int i = 0; i < _animationPrevBonusWheel.childCount; i++)
        {
          _animationPrevBonusWheel.GetChild(i).gameObject.SetActive(false);
        }
        // The sun runs alongside the message, and the message is awaited. The spin is then started
        // without waiting and runs alongside the arrows, which end the sequence.
        StartCoroutine(PrevBonusWheelSunBehaviour());
        yield return StartCoroutine(PrevBonusWheelMessageBehaviour(lineBetMultiplier));
        StartCoroutine(PrevBonusWheelSpinBehaviour());
        yield return StartCoroutine(PrevBonusWheelArrowsBehaviour());
      }
    }

    public void StopPrevBonusWheel()
    {
      if (_animationPrevBonusWheel != null)
      {
        // Stops the endless rotation started by PrevBonusWheelSunBehaviour, which sets _rotateSun.
        StopCoroutine(_rotateSun);
        _animationPrevBonusWheel.gameObject.SetActive(false);
      }
    }

    #region Private
    /// <summary>
    /// Перемещает по времени образец по координатам.
    /// </summary>
    /// <returns>Корутина.</returns>
    /// <param name="go">Игровой объект.</param>
    /// <param name="start">Начальные координаты.</param>
    /// <param name="finish">Конечные координаты.</param>
    /// <param name="time">Количество времени.</param>
    IEnumerator MoveTransform(GameObject go, Vector2 start, Vector2 finish, float time)
    {
      float currentTime = 0;
      // Linear motion: step is the displacement per second. For a move from (0,0) to (0,-800) over
      // 1 s, the object is at (0,-200) after 0.25 s. The time must be positive, because the step
      // divides by it.
      Vector2 step = (finish - start) / time;
      while (currentTime <= time)
      {
        currentTime += Time.deltaTime;
        Vector2 newPos = start + (step * currentTime);
        // Sets localPosition with z forced to 0.
        go.transform.localPosition = new Vector3(newPos.x, newPos.y, 0);
        yield return null;
      }
      // The last loop frame can push currentTime past time, so the object is snapped exactly to
      // finish.
      go.transform.localPosition = new Vector3(finish.x, finish.y, 0);
    }

    /// <summary>
    /// Перемещает по времени RectTransform по координатам.
    /// </summary>
    /// <returns>Корутина.</returns>
    /// <param name="go">Игровой объект.</param>
    /// <param name="start">Начальные координаты.</param>
    /// <param name="finish">Конечные координаты.</param>
    /// <param name="time">Количество времени.</param>    
    IEnumerator MoveRectTransform(GameObject go, Vector2 start, Vector2 finish, float time)
    {
      float currentTime = 0;
      Vector2 step = (finish - start) / time;
      while (currentTime <= time)
      {
        currentTime += Time.deltaTime;
        Vector2 newPos = start + (step * currentTime);
        // Same linear motion as MoveTransform, but applied to anchoredPosition. The RectTransform
        // is fetched on every frame.
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(newPos.x, newPos.y);
        yield return null;
      }
      go.GetComponent<RectTransform>().anchoredPosition = new Vector2(finish.x, finish.y);
    }

    IEnumerator Rotate(Transform tr, Vector3 axis, float speed)
    {
      // Never ends on its own; it turns tr by speed degrees per second until the coroutine is
      // stopped.
      while (true)
      {        
        tr.Rotate(axis, speed * Time.deltaTime);
        yield return null;
      }
    }

    IEnumerator ChangeScale(GameObject go, Vector3 beginScale, Vector3 endScale, float time)
    {
      float currentTime = 0;
      // Linear interpolation of localScale with the same rules as MoveTransform, snapping to
      // endScale after the loop.
      Vector3 step = (endScale - beginScale) / time;
      while (currentTime <= time)
      {
        currentTime += Time.deltaTime;
        Vector3 newScale = beginScale + (step * currentTime);
        go.GetComponent<RectTransform>().localScale = newScale;
        yield return null;
      }
      go.GetComponent<RectTransform>().localScale = endScale;
    }

    IEnumerator PrevBonusWheelSunBehaviour()
    {
      Transform sun = _animationPrevBonusWheel.FindChild(SunGoName);
      if (sun != null)
      {
        // Scale keyframes: 0 → 1.2 → 0.8 → 1. Segment i takes pointsTime[i] seconds, so
        // pointsTime[0] is never used and the pop lasts 0.85 s in total.
        Vector3[] points = { Vector3.zero, Vector3.one * 1.2f, Vector3.one * 0.8f, Vector3.one };
        float[] pointsTime = { 0f, 0.25f, 0.25f, 0.35f };
        sun.gameObject.SetActive(true);
        // At −36 degrees per second, the sun makes a full turn every 10 s. It keeps turning after
        // the scaling ends, until StopPrevBonusWheel is called.
        _rotateSun = StartCoroutine(Rotate(sun, Vector3.forward, -36f));
        sun.localScale = points[0];
        for (int i = 1; i < points.Length && i < pointsTime.Length; i++)
        {
          yield return StartCoroutine(ChangeScale(sun.gameObject, points[i - 1], points[i], pointsTime[i]));
        }
      }
    }

    IEnumerator PrevBonusWheelMessageBehaviour(int lineBetMultiplier)
    {
      Transform message;
      // A multiplier above 1 selects the Message2 child instead of Message.
      if (lineBetMultiplier > 1)
        message = _animationPrevBonusWheel.FindChild(Message2GoName);
      else
        message = _animationPrevBonusWheel.FindChild(MessageGoName);
      if (message != null)
      {
        message.gameObject.SetActive(true);
        message.localScale = Vector3.one;
        Canvas canvasLowerHud = _hudRoot.GetComponent<Canvas>();
        float canvasLowerHudWidth = canvasLowerHud.GetComponent<RectTransform>().rect.width;
        float goWidth = message.GetComponent<RectTransform>().rect.width;
        Vector3 goPosition = message.localPosition;
        // The keyframes move only along x and keep the current y. The message starts at minus half
        // the HUD width minus half its own width, overshoots right to width/8, swings back to
        // −width/16 and settles at 0. For example, a width of 1920 and a message width of 600 give
        // −1260 → 240 → −120 → 0, taking 0.45 s.
        Vector3[] points = { new Vector2(-canvasLowerHudWidth / 2 - goWidth / 2, goPosition.y), new Vector2(canvasLowerHudWidth / 8, goPosition.y), new Vector2(-canvasLowerHudWidth / 16, goPosition.y), new Vector2(0, goPosition.y) };
        float[] pointsTime = { 0f, 0.25f, 0.15f, 0.05f };
        message.localPosition = new Vector3(points[0].x, points[0].y, 0);
        for(int i = 1; i < points.Length && i < pointsTime.Length; i++)
        {
          yield return StartCoroutine(MoveRectTransform(message.gameObject, points[i - 1], points[i], pointsTime[i]));
        }
      }

      // After arriving, the message gets a 2 s shine at 70 degrees and grows to 1.25 in 0.15 s. It
      // then shrinks to zero over 0.35 s without being awaited, so PrevBonusWheel continues while
      // it shrinks.
      yield return StartCoroutine(Shine(message, 70f, true, 2f));
      yield return StartCoroutine(ChangeScale(message.gameObject, Vector3.one, Vector3.one * 1.25f, 0.15f));
      StartCoroutine(ChangeScale(message.gameObject, Vector3.one * 1.25f, Vector3.zero, 0.35f));
    }

    IEnumerator PrevBonusWheelSpinBehaviour()
    {
      Transform spin = _animationPrevBonusWheel.FindChild(SpinGoName);
      if (spin != null)
      {
        spin.gameObject.SetActive(true);
        // Pops from 0 up to 1.25, settles back to 1, then plays a 2 s shine at 75 degrees.
        yield return StartCoroutine(ChangeScale(spin.gameObject, Vector3.zero, Vector3.one * 1.25f, 0.35f));
        yield return StartCoroutine(ChangeScale(spin.gameObject, Vector3.one * 1.25f, Vector3.one, 0.25f));
        yield return StartCoroutine(Shine(spin, 75f, true, 2f));
      }
    }

    IEnumerator PrevBonusWheelArrowsBehaviour()
    {
      Transform arrows = _animationPrevBonusWheel.FindChild(ArrowsGoName);
      if (arrows != null)
      {
        arrows.gameObject.SetActive(true);
        Canvas canvasLowerHud = _hudRoot.GetComponent<Canvas>();
        float canvasLowerHudHeight = canvasLowerHud.GetComponent<RectTransform>().rect.height;
        float goHeight = arrows.GetComponent<RectTransform>().rect.height;
        // The arrows rise from just below the bottom of the HUD canvas, overshoot to height/8 and
        // settle at 0. For example, a canvas height of 400 and an arrows height of 100 give −250 →
        // 50 → 0, taking 0.65 s.
        Vector3[] points = { new Vector2(0, -canvasLowerHudHeight / 2 - goHeight / 2), new Vector2(0, canvasLowerHudHeight / 8), new Vector2(0, 0) };
        float[] pointsTime = { 0f, 0.5f, 0.15f };
        arrows.localPosition = new Vector3(points[0].x, points[0].y, 0);
        for (int i = 1; i < points.Length && i < pointsTime.Length; i++)
        {
          yield return StartCoroutine(MoveRectTransform(arrows.gameObject, points[i - 1], points[i], pointsTime[i]));
        }

        Transform left = arrows.FindChild("Left");
        Transform right = arrows.FindChild("Right");
        // Both arrow children sweep in reverse three times, 2 s per sweep, in parallel; waiting
        // for both takes about 6 s.
        Coroutine shineLeft = StartCoroutine(Shine(left, 0f, false, 2f, 3));
        Coroutine shineRight = StartCoroutine(Shine(right, 0f, false, 2f, 3));
        yield return shineLeft;
        yield return shineRight;
      }
    }

    IEnumerator Shine(Transform tr, float angle = 90f, bool forwardDirect = true, float time = 1f, int numberTimes = 1)
    {
      Material mat = tr.GetComponent<Image>().material;
      // Unity names an instantiated copy "name(Clone)". This check gives each image its own copy
      // of the shine material only once, so that changing shader values does not affect the shared
      // asset or other images.
      if(mat.name != _shineMaterial.name + "(Clone)")
        tr.GetComponent<Image>().material = Instantiate(_shineMaterial);
      mat = tr.GetComponent<Image>().material;
      if (mat != null)
      {
        mat.SetFloat("_ShineLocation", 0);
        mat.SetFloat("_ShineAngle", angle);
        // Each pass moves _ShineLocation from 0 to 1, or from 1 to 0 when forwardDirect is false,
        // over time seconds. With time 2 and frames of 0.5 s, the values are 0.25, 0.5, 0.75, 1.0
        // and then 1.25, because the loop runs while t ≤ time.
        for (int times = numberTimes; times > 0; times--)
        {
          float t = 0;
          while (t <= time)
          {
            t += Time.deltaTime;
            if (forwardDirect)
              mat.SetFloat("_ShineLocation", t / time);
            else
              mat.SetFloat("_ShineLocation", 1 - (t / time));
            yield return null;
          }
          // Snaps to the end of the sweep, because the last frame can overshoot time; reverse
          // sweeps end at 0.
          mat.SetFloat("_ShineLocation", forwardDirect ? 1 : 0);
        }
      }
    }
    #endregion
  }
}
