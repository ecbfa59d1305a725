/// <summary>
/// Manages regenerating energy stored in CGameManager.PremiumAmmos. A countdown in m_fTimer ticks
/// each frame and adds one unit when it expires, restarting while energy is below the maximum; -1
/// means stopped. The last raise time and interval are persisted on the local player. When the
/// manager is added, after a frame longer than a second, or after the app regains focus,
/// CalcEnergyOfSavedTime credits the units earned while away and restarts the countdown with the
/// remainder. It also charges battle costs and sells refills through currency popups, marking the
/// Core data dirty after each change.
/// </summary>
public class CCCEnergyManager : CDralaviaManagerBase
{
    #region Instance
    public static CCCEnergyManager Instance
    {
        get
        {
            return CDralaviaMasterManager.Instance.Get<CCCEnergyManager>();
        }
    }
    #endregion

    #region Property
    public float Timer
    {
        get
        {
            return m_fTimer;
        }
    }
    #endregion

    #region DralaviaManagerBase
    protected override void OnAddManager()
    {
        base.OnAddManager();
        CalcEnergyOfSavedTime();
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        // Long gaps such as a pause are recomputed from wall-clock time rather than the frame
        // countdown; m_bRecalc is set when focus returns.
        if (aTimeElapsed > 1.0f || m_bRecalc)
        {
            CalcEnergyOfSavedTime();
        }

        UpdateEnergyAutoRefillTimer();
    }

    protected override void OnApplicationFocus(bool _Focus)
    {
        if (_Focus)
        {
            m_bRecalc = true;
        }
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
    }
    #endregion

    #region functions
    protected void CalcEnergyOfSavedTime()
    {
        if (CTimeManager.Instance != null && CTimeManager.IsTimeAvailalbe())
        {
            CDralaviaDebug.Log("Time: " + CGameManager.Instance.LocalPlayer.EnergyLastRaiseTime + "; Interval:" + CGameManager.Instance.LocalPlayer.EnergyTimePerUnit);

            // Only runs when energy is not full and a raise time was saved. EnergyLastRaiseTime
            // holds DateTime ticks (units of 100 ns).
            if (!this.IsFilledEnergy() && CGameManager.Instance.LocalPlayer.EnergyLastRaiseTime > 0)
            {
                System.DateTime d = new System.DateTime(CGameManager.Instance.LocalPlayer.EnergyLastRaiseTime);
                System.TimeSpan t = CTimeManager.GetTime() - d;

                // Counts the whole units earned; for example, 250 s elapsed at 60 s per unit gives
                // 4.
                int rs = (int)((double)t.TotalSeconds / (double)CCCBaseConfiguration.Instance.EnergyAutoRefillTimePerUnit);
                RaiseEnergy(rs);

                if (!this.IsFilledEnergy())
                {
                    // The seconds past the last earned unit, here 250 - 240 = 10, shorten the
                    // restarted countdown so 50 s remain.
                    int rem = (int)t.TotalSeconds - (int)(rs * CCCBaseConfiguration.Instance.EnergyAutoRefillTimePerUnit);
                    ResetTimer((((int)rem) % (int)CCCBaseConfiguration.Instance.EnergyAutoRefillTimePerUnit));
                    CDralaviaDebug.Log("force timer: " + m_fTimer);
                }
            }
            else if (!this.IsFilledEnergy())
            {
                // Not full but no saved time, so a fresh full interval starts.
                ResetTimer();
            }

            // The flag is cleared only when time is available, so a pending recalculation retries
            // on later updates.
            m_bRecalc = false;
        }
    }

    public bool CheckEnergy()
    {
        int reduceValue = (int)CCCBaseConfiguration.Instance.EnergyBattleReduction;
        return CheckEnergy(reduceValue);
    }

    /// <summary>
    /// Succeeds when PremiumAmmos covers the cost. Otherwise it fires the tutorial trigger and
    /// shows the empty-ammo purchase popup.
    /// </summary>
    public bool CheckEnergy(int _energyValue)
    {
        if (CGameManager.Instance.PremiumAmmos >= _energyValue)
        {
            return true;
        }
        else
        {
            // Tutorial Trigger  
            CCCTutorialManager.ActivateTrigger("#FIGHT_WITH_ENERGY#0");

            ShowBuyPremiumEnergyRequest(CCCPopupCurrencyRequest.PopupCurrencyType.ammoEmptyFill);
            return false;
        }
    }

    public bool ReduceEnergyBattle()
    {
        // The countdown starts before the check, even if the battle cost cannot be paid; a
        // countdown already running is not restarted.
        this.StartEnergyAutoRefillTimer();
        int reduceValue = (int)CCCBaseConfiguration.Instance.EnergyBattleReduction;
        if (CheckEnergy(reduceValue))
        {
            CGameManager.Instance.PremiumAmmos = CGameManager.Instance.PremiumAmmos - reduceValue;
            CCCMemoryDB.Dirty |= DirtyFlags.Core;
            return true;
        }
        return false;
    }

    public void RefillEnergy(bool _bCost)
    {
        int a;
        float b;
        int c;
        // a receives the new energy level, b the missing units and c the coin cost.
        GetEnergyCoinsRefillValues(out a, out b, out c);
        if (_bCost)
        {
            // With too few coins it returns without a popup, GUI update or save.
            if (CGameManager.Instance.PremiumCoins < c)
            {
                return;
            }

            CGameManager.Instance.PremiumCoins -= c;
            // Energy is set to the computed level, not increased by it.
            CGameManager.Instance.PremiumAmmos = a;

            if (CCCKPIManager.Instance != null)
            {
                CCCBasePlayer player = CDralaviaMasterManager.Instance.Get<CGameManager>().LocalPlayer;
                if (player != null)
                {
                    // The KPI records the refill with a negative coin amount equal to the cost.
                    CCCKPIManager.Instance.AddAmmoRefill(player, -c, 0);
                }
                else
                {
                    CDralaviaDebug.LogError("local player is null");
                }
            }

            CGameManager.ResetBuyActionSavedForConvertResult();

            if (CCCAchievementManager.Instance != null)
            {
                CCCAchievementManager.Instance.OnRelativeEvent("AmmoRefilled", 1);
            }
        }
        else
        {
            // A free refill sets the same level without charging coins.
            CGameManager.Instance.PremiumAmmos = a;
        }
        UpdateGui();

        if (CGameManager.Instance.PremiumAmmos >= GetMaxEnergy())
        {
            StopTimer();
        }

        //save
        CCCMemoryDB.Dirty |= DirtyFlags.Core;

        //play reload sound
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(CCCGlobals.SoundGuiWpReloaded, PlayType.Single);
        }
    }

    public void RaiseEnergy()
    {
        RaiseEnergy(1);
    }

    protected void RaiseEnergy(int _value)
    {
        // Zero and negative raises are ignored.
        if (_value <= 0)
        {
            return;
        }

        // Energy at or above the maximum is left unchanged, so energy already above the cap is not
        // reduced.
        if (CGameManager.Instance.PremiumAmmos < GetMaxEnergy())
        {
            float newValue = CGameManager.Instance.PremiumAmmos + _value;
            if (newValue > GetMaxEnergy())
            {
                newValue = GetMaxEnergy();
            }
            CDralaviaDebug.Log("old energy: " + CGameManager.Instance.PremiumAmmos + "; new energy: " + newValue + "; raise value> " + _value);

            CGameManager.Instance.PremiumAmmos = newValue;
            // After raising, the countdown either continues regenerating or stops at the cap.
            if (CGameManager.Instance.PremiumAmmos < GetMaxEnergy())
            {
                StartEnergyAutoRefillTimer();
            }
            else
            {
                StopTimer();
            }

            UpdateGui();

            CCCMemoryDB.Dirty |= DirtyFlags.Core;
        }
    }

    public void UpdateGui()
    {
        if (CCCMenuPlayerInfoLogic.GetInstance() != null)
        {
            CCCMenuPlayerInfoLogic.GetInstance().UpdateAmmoFillbar();
        }
    }

    public void ShowChangeValue(float _changeValue)
    {
        // The change text is shown only when no match is running.
        if (CGameManager.MatchManager != null)
        {
            return;
        }

        if (CCCMenuPlayerInfoLogic.GetInstance() != null)
        {
            CCCMenuPlayerInfoLogic.GetInstance().ShowDiffText((int)_changeValue);
        }
    }

    public void StartEnergyAutoRefillTimer()
    {
        // A running countdown is left alone, so repeated calls do not extend it.
        if (IsEnergyAutoRefillTimerStarted())
        {
            return;
        }

        ResetTimer();
    }

    protected void ResetTimer()
    {
        ResetTimer(0);
    }

    protected void ResetTimer(float _timerSubtraction)
    {
        float time = CCCBaseConfiguration.Instance.EnergyAutoRefillTimePerUnit;

        // A subtraction larger than one interval is logged and ignored.
        if (time - _timerSubtraction < 0)
        {
            CDralaviaDebug.LogError("reset timer: subtraction value invalid");
            _timerSubtraction = 0;
        }
        // The saved time is backdated by the subtraction, scaled to the ticks (seconds ×
        // 10,000,000) that CalcEnergyOfSavedTime reads back through new DateTime.
        CGameManager.Instance.LocalPlayer.EnergyLastRaiseTime = CTimeManager.Instance.GetTimestamp() * (long)10000 - (long)(_timerSubtraction * 10000000);
        CGameManager.Instance.LocalPlayer.EnergyTimePerUnit = time;

        CCCMemoryDB.Dirty |= DirtyFlags.Core;

        m_fTimer = time - _timerSubtraction;
    }

    protected void StopTimer()
    {
        // -1 marks the countdown as stopped; IsEnergyAutoRefillTimerStarted treats only values
        // above 0 as running.
        m_fTimer = -1;
    }

    protected bool IsEnergyAutoRefillTimerStarted()
    {
        if (m_fTimer > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    protected void UpdateEnergyAutoRefillTimer()
    {
        // Uses CTimeManager's frame duration, not the aTimeElapsed passed to OnUpdateManager.
        float deltaTime = CTimeManager.Instance.GetFrameDuration();
        if (m_fTimer > 0)
        {
            m_fTimer -= deltaTime;
            // Stopping before RaiseEnergy lets it start a new full interval while below the
            // maximum; any overshoot past zero is dropped.
            if (m_fTimer <= 0)
            {
                CDralaviaDebug.Log("UpdateEnergy: deltaTime " + deltaTime + " timer " + m_fTimer);
                StopTimer();
                RaiseEnergy();
            }
        }
    }

    public int GetMaxEnergy()
    {
        return GetMaxEnergy(CGameManager.Instance.LocalPlayer.Level);
    }

    /// <summary>
    /// The level is ignored; every player gets the configured EnergyMax.
    /// </summary>
    public int GetMaxEnergy(int _playerLevel)
    {
        return (int)CCCBaseConfiguration.Instance.EnergyMax;
    }

    protected bool IsFilledEnergy()
    {
        if (CGameManager.Instance.PremiumAmmos < GetMaxEnergy())
        {
            return false;
        }
        return true;
    }

    public bool GetEnergyCoinsRefillValues(out int newRaisedAmmoCoins, out float missingAmmoCoins, out int costsForRefill)
    {
        int refillAmount = (int)CCCBaseConfiguration.Instance.EnergyRefillUnits;

        // For example, energy 3, 5 refill units and a maximum of 6 give a new level of 6 and 3
        // missing units, costing 3 times the per-unit rate, truncated.
        newRaisedAmmoCoins = (int)CGameManager.Instance.PremiumAmmos + refillAmount;

        if (newRaisedAmmoCoins > GetMaxEnergy())
        {
            newRaisedAmmoCoins = GetMaxEnergy();
        }

        // If energy is already full, or the refill adds nothing, it returns false and every output
        // is 0.
        if (newRaisedAmmoCoins <= CGameManager.Instance.PremiumAmmos)
        {
            missingAmmoCoins = 0;
            costsForRefill = 0;
            return false;
        }

        missingAmmoCoins = (newRaisedAmmoCoins - CGameManager.Instance.PremiumAmmos);
        costsForRefill = (int)((float)missingAmmoCoins * GetCostPerAmmo());

        // Once any energy is missing, the charge is never below one coin.
        if (costsForRefill < 1)
        {
            costsForRefill = 1;
        }

        return true;
    }

    public float GetCostPerAmmo()
    {
        return GetCostPerAmmo(CGameManager.Instance.LocalPlayer.Level);
    }

    public float GetCostPerAmmo(int _playerLevel)
    {
        return CCCBaseConfiguration.Instance.EnergyRCPerUnit;
    }

    public void ShowBuyPremiumEnergyRequest(CCCPopupCurrencyRequest.PopupCurrencyType _type)
    {
        int needToRaiseAmmos;
        float missingAmmos;
        int costsForRefill;

        GetEnergyCoinsRefillValues(out needToRaiseAmmos, out missingAmmos, out costsForRefill);

        // A refill is offered only if it would raise energy; only the normal-fill popup gets the
        // OnBuyPremiumEnergy callback.
        if (CGameManager.Instance.PremiumAmmos < needToRaiseAmmos)
        {
            if (_type == CCCPopupCurrencyRequest.PopupCurrencyType.ammoNormalFill)
            {
                CCCPopupCurrencyRequest.ShowInfoCurrency(BuyPremiumEnergyRequestIdentifier, _type, true, costsForRefill, 0, OnBuyPremiumEnergy);
            }
            else
            {
                CCCPopupCurrencyRequest.ShowInfoCurrency(BuyPremiumEnergyRequestIdentifier, _type, true, costsForRefill, 0);
            }
        }
        else
        {
            CCCPopupRequester.ShowInfo(GeneralInfoIdentifier, CDralaviaLocaManager.GetInstance().Get(1002138), CDralaviaLocaManager.GetInstance().Get(1002133));
        }
    }

    protected void OnBuyPremiumEnergy(bool _ok)
    {
        CDralaviaDebug.LogError("OnEnergyRequester " + _ok);
        if (_ok)
        {
            //check if fill level is below max -> prevents that loaded popup cause wrong conditions
            if (CGameManager.Instance.PremiumAmmos < GetMaxEnergy() - 1)
            {
                // The purchase is attempted only when energy is at least two units below the
                // maximum; otherwise, or if buying fails, the popup is closed.
                if (!BuyPremiumEnergy())
                {
                    //close popup
                    CLogicManager.Instance.RemoveLogic(typeof(CCCPopupCurrencyRequest));
                }
            }
            else
            {
                //close popup
                CLogicManager.Instance.RemoveLogic(typeof(CCCPopupCurrencyRequest));
            }
        }
    }

    public bool BuyPremiumEnergy()
    {
        return BuyPremiumEnergy(true);
    }

    public bool BuyPremiumEnergy(bool _ShowMessage)
    {
        int neededAmmos;
        float missingAmmos;
        int costsForRefill;

        GetEnergyCoinsRefillValues(out neededAmmos, out missingAmmos, out costsForRefill);

        bool convertable;
        // On success the purchase runs through DoBuyAction. Otherwise, if the cost is convertible,
        // the purchase is saved to complete after a currency conversion.
        if (CGameManager.Instance.CheckBuyConditions(costsForRefill, 0, _ShowMessage, out convertable))
        {
            CGameManager.DoBuyAction(BuyItemType.BuyAmmoCoins);
            return true;
        }
        else
        {
            if(convertable)
            {
                CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.BuyAmmoCoins);
            }
        }
        return false;
    }

    public void SetLevelUpRaiseValue()
    {
        RaiseEnergy((int)CCCBaseConfiguration.Instance.EnergyLevelUpAdditional);
        CDralaviaDebug.Log("Raise (LevelUp): +" + (int)CCCBaseConfiguration.Instance.EnergyLevelUpAdditional);
    }

    public static void SetEnergyPrice(CGuiButton _button)
    {
        if (_button == null || _button.gameObject == null)
        {
            CDralaviaDebug.LogError("set energy proce failed!");
            return;
        }

        //text
        CGuiTextBox t = CUnityUtils.FindScript<CGuiTextBox>(_button.gameObject, "TB_price");

        if (t != null)
        {
            // The button shows the battle energy cost, truncated to an integer.
            t.Text = ((int)CCCBaseConfiguration.Instance.EnergyBattleReduction).ToString();
        }
        else
        {
            CDralaviaDebug.LogError("price text box not found!");
        }
    }

    #endregion

    #region members
    private bool m_bRecalc = false;

    public const string GeneralInfoIdentifier = "InfoIdent";
    public const string BuyPremiumEnergyRequestIdentifier = "BuyPremiumAmmoRequest";

    private float m_fTimer = -1.0f;

    #endregion

}
