/*
 * Sets a label once in Awake. It compares today's date with two release dates, taken from the
 * override for the current language or else the defaults, picks one of three label texts and
 * translates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TicketsButtonTextSwitcher : MonoBehaviour
{
	public TicketDates defaultDates;
	public List<TicketDatesRegionOverride> overrideDates;
	private string[] labels = new string[]
	{
		"On Digital HD 5/19 & Blu-ray™ 6/13",
		"On Digital HD now & Blu-ray™ 6/13",
		"On Digital HD & Blu-ray™ now"
	};

	private void Awake()
	{
		Debug.Log("TICKETS TEXT SWITCH");
		DateTime now = DateTime.Now;
		string text = labels[0];
		TicketDates dates = GetTicketDates();
		// Dates are packed as year*10000 + month*100 + day so a plain integer compare orders them;
		// both thresholds use the same hardcoded year.
		int today = now.Year * 10000 + now.Month * 100 + now.Day;
		if (today >= 2017 * 10000 + dates.month0 * 100 + dates.day0)
		{
			if (today >= 2017 * 10000 + dates.month1 * 100 + dates.day1)
			{
				text = labels[2];
			}
			else
			{
				text = labels[1];
			}
		}
		GetComponent<Text>().text = LocManager.Translate(text, LocManager.Category.Game);
	}

	private TicketDates GetTicketDates()
	{
		// The first override whose language matches wins; with no match the defaults are used.
		for (int i = 0; i < overrideDates.Count; ++i)
		{
			var data = overrideDates[i];
			if (data.language == LocManager.Instance.CurrentLanguage)
			{
				return overrideDates[i].dates;
			}
		}
		return defaultDates;
	}
}
