/*
 * Keeps an alarm date and time for each key in four arrays that stay in step: this array holds
 * time of day as an HHMMSS.fraction double, m_ymd holds the date as a yyyymmdd integer, and
 * m_epochSeconds and m_epochFraction hold whole and fractional seconds counted from 1970. A SCPI
 * command passes key, date and time strings through SetKeyedValue, which stores date and time and
 * then derives the epoch pair in CalculateExactEpochTime. Writing the epoch pair raises
 * EpochTimeChanged and runs CalculateDateTime, which rebuilds date and time from the epoch values.
 * The CombinedSetInProcess and m_runSynch flags stop the change handlers from recomputing halfway
 * through a paired write. A clone links back to its source so that flags and notifications reach
 * both.
 */
using System;
using System.ComponentModel;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Keysight.Ccl.Api;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data.CdfExtensions;

namespace Keysight.SA.Data
{
	[DesignerCategory( "" )]
	public class KeyedDateTimeParameter : DoubleParameterArray, IKeyedParameter<double>
	{
		/// <summary>
		/// Creates empty child arrays of its own; the date minimum is today's date encoded as
		/// year*10000 + month*100 + day, so month 7 and day 4 add 704.
		/// </summary>
		public KeyedDateTimeParameter()
		{
			m_Data = new System.Collections.ArrayList();

			m_ymd = new KeyedDateParameter();
			m_epochFraction = new KeyedTimeParameter();
			m_epochSeconds = new KeyedTimeParameter();
			m_epochSeconds.Accuracy = 0;
			m_ymd.MinimumValue = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
			m_ymd.MaximumValue = 99999999;

			m_ymd.Key = LxiNames.alarmYearKey;
			m_epochSeconds.Key = LxiNames.alarmSecondsKey;
			m_epochFraction.Key = LxiNames.alarmFractionKey;

			// Epoch values are not saved or recalled until the first epoch edit, when
			// SetSaveParameters switches them to Measurement.
			m_epochSeconds.SaveRecallType = SaveRecallTypes.None;
			m_epochFraction.SaveRecallType = SaveRecallTypes.None;
		}

		private string m_epochSecondScpi = ":TRIGger[:SEQuence]:LXI:ALARm[:SET]:TIME:SEConds";
		public string EpochSecondScpi
		{
			get { return m_epochSecondScpi; }
			set { m_epochSecondScpi = value; }
		}

		private string m_epochFractionScpi = ":TRIGger[:SEQuence]:LXI:ALARm[:SET]:TIME:FRACtion";
		public string EpochFractionScpi
		{
			get { return m_epochFractionScpi; }
			set { m_epochFractionScpi = value; }
		}

		public KeyedTimeParameter EpochSecond
		{
			get { return m_epochSeconds; }
			set { m_epochSeconds = value; }
		}

		public KeyedTimeParameter EpochFraction
		{
			get { return m_epochFraction; }
			set { m_epochFraction = value; }
		}

		public KeyedDateParameter YearMonthDay
		{
			get { return m_ymd; }
			set { m_ymd = value; }
		}

		/// <summary>
		/// When set, CombinedSetInProcess and InvokeEpochTimeChanged are passed on to this linked
		/// instance, so a clone and its source see the same combined sets and notifications.
		/// </summary>
		public KeyedDateTimeParameter ActiveMeasKDTParameter
		{
			get { return m_keyedDateTimeParameter; }
			set { m_keyedDateTimeParameter = value; }
		}

		/// <summary>
		/// Subclasses are built through Activator, so they need a public parameterless constructor
		/// or the cast yields null.
		/// </summary>
		protected override IParameterArray CreateSimilar()
		{
			if (this.GetType() == typeof (KeyedDateTimeParameter))
			{
				return new KeyedDateTimeParameter();
			}

			return Activator.CreateInstance(this.GetType()) as IParameterArray;
		}

		protected override bool MaintainValuesOnResize
		{
			get { return true; }
		}

		public IParameter<double> this[ int index ]
		{
			get { return (IParameter<double>) m_Data[ index ]; }
			set { m_Data[ index ] = value; }
		}

		/// <summary>
		/// A value that is not an IParameter&lt;double&gt; is dropped without an error, leaving the
		/// slot unchanged.
		/// </summary>
		IParameter IKeyedParameter.this[ int index ]
		{
			get { return (IParameter) m_Data[ index ]; }
			set
			{
				if ( value is IParameter<double> )
				{
					m_Data[ index ] = value;
				}
			}
		}

		/// <summary>
		/// Shares, not copies, the source's date and epoch arrays, since they are passed by
		/// reference into the other constructor; the time-of-day list starts empty.
		/// </summary>
		public KeyedDateTimeParameter(KeyedDateTimeParameter cloneFrom) :
			this(cloneFrom.YearMonthDay, cloneFrom.EpochSecond, cloneFrom.EpochFraction)
		{
			m_clonedCopy = true;
			ActiveMeasKDTParameter = cloneFrom;
		}

		/// <summary>
		/// Takes the given child arrays as they are and only resets their date bounds, epoch-second
		/// accuracy and save/recall types.
		/// </summary>
		public KeyedDateTimeParameter(KeyedDateParameter ymd, KeyedTimeParameter epochSecond, KeyedTimeParameter epochFraction)
		{
			m_Data = new System.Collections.ArrayList();

			m_ymd = ymd;
			m_ymd.MinimumValue = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
			m_ymd.MaximumValue = 99999999;

			m_epochSeconds = epochSecond;
			m_epochSeconds.Accuracy = 0;
			m_epochFraction = epochFraction;

			m_epochSeconds.SaveRecallType = SaveRecallTypes.None;
			m_epochFraction.SaveRecallType = SaveRecallTypes.None;
		}

		public void AddExactKeyedIParameter( string key, IParameter p )
		{
			IParameter<double> p2 = p as IParameter<double> ;
			if ( p2 != null )
			{
				AddExactKeyedParameter( key, p2 );
			}
		}

		/// <summary>
		/// A duplicate key reports an error; a parameter that is not a TimeOfDayParameter is
		/// ignored without an error.
		/// </summary>
		public void AddExactKeyedParameter( string key, IParameter<double> pa )
		{
			if ( ExactKeyedParameterExists( key ) )
			{
				LxiErrors.ExactKeyExistsError( key );
				return;
			}

			TimeOfDayParameter p = pa as TimeOfDayParameter;

			if ( p == null )
			{
				return;
			}

			DoAddKeyedParameter( key, p );
		}

		/// <summary>
		/// Nominal keys become exact keys by appending LxiNames.lxiKey; most public methods come in
		/// a nominal form and an exact form built on this rule.
		/// </summary>
		public bool KeyedParameterExists( string key )
		{
			return ExactKeyedParameterExists( key + LxiNames.lxiKey );
		}

		public bool ExactKeyedParameterExists( string exactKey )
		{
			foreach ( IParameter<double> p in m_Data )
			{
				if ( p.Key == exactKey )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Goes through the same exact-key path, so only a TimeOfDayParameter is actually stored.
		/// </summary>
		public void AddKeyedParameter( string key, DoubleParameter p )
		{
			AddExactKeyedParameter( key + LxiNames.lxiKey, p );
		}

		public void AddExactKeyedParameter( string exactKey )
		{
			TimeOfDayParameter p = new TimeOfDayParameter(  );

			DoAddKeyedParameter( exactKey, p );
		}

		/// <summary>
		/// Adds one entry under the same exact key to all four arrays, so that later lookups by key
		/// find a matching set; after adding, the date and time are filled from the epoch default.
		/// </summary>
		private void DoAddKeyedParameter( string exactKey, TimeOfDayParameter p )
		{
			p.MinValue = 0;
			// Time is stored as HHMMSS plus a fraction, so 235959.999999999 is the last instant of
			// a day.
			p.MaxValue = 235959.999999999;
			p.DisplayName = "Time";
			p.FormatString = "{0:F6}";
			p.Accuracy = AccuracyFactory.Fixed( 6 );
			p.RpgProvider = new Keysight.SA.Application.ScpiUIAdapters.TimeOfDayStepProvider();
			p.StepProvider = new Keysight.SA.Application.ScpiUIAdapters.TimeOfDayStepProvider();
			p.ValueChanged += OnSecondChanged;
			p.SaveRecallType = SaveRecallTypes.None;
			p.Key = exactKey;
			m_Data.Add( p );
			Size += 1;

			TimeParameter epochSecondP = new TimeParameter();
			epochSecondP.FormatString = "{0:F0}s";
			// The epoch second defaults to the current time expressed as seconds from 1970, the
			// same value GetTimeSinceLxi1970 computes.
			DateTime utcTime = KeyedDateTimeParameter.GetLxiTaiTimeWithTimeZoneOffset( true );
			TimeSpan timeSinceLxi1970 = KeyedDateTimeParameter.GetTimeSinceLxi1970( utcTime );
			epochSecondP.DefaultValue = timeSinceLxi1970.TotalSeconds;
			epochSecondP.Value = epochSecondP.DefaultValue;
			epochSecondP.DisplayName = "Epoch Second";
			epochSecondP.SaveRecallType = SaveRecallTypes.None;
			epochSecondP.ValueChanged += OnEpochSecondChanged;
			// The maximum is the span from local 1970 midnight, shifted by the UTC offset, to
			// DateTime.MaxValue, the bound CalculateDateTime also checks before adding ticks.
			DateTime newBase = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Local );
			TimeSpan ts = DateTime.MaxValue.Subtract( newBase + TimeZone.CurrentTimeZone.GetUtcOffset( newBase ) );
			epochSecondP.MaxValue = ts.TotalSeconds;
			m_epochSeconds.AddExactKeyedParameter( exactKey, epochSecondP );
			// The fraction holds only the sub-second part, 0 to 0.999999999.
			epochSecondP = new TimeParameter();
			epochSecondP.MinValue = 0;
			epochSecondP.MaxValue = 0.999999999;
			epochSecondP.FormatString = "{0:F9}s";
			epochSecondP.DisplayName = "Epoch Fraction";
			epochSecondP.SaveRecallType = SaveRecallTypes.None;
			epochSecondP.ValueChanged += OnEpochFractionChanged;
			m_epochFraction.AddExactKeyedParameter( exactKey, epochSecondP );

			// The date parameter's minimum is today's yyyymmdd, so earlier dates fall below its
			// range.
			DateParameter yp = new DateParameter();
			yp.MinValue = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
			yp.MaxValue = 99999999;
			yp.DisplayName = "Date";
			yp.ValueChanged += OnYearChanged;
			yp.RpgProvider = new DateStepProvider();
			yp.StepProvider = new DateStepProvider();
			yp.SaveRecallType = SaveRecallTypes.None;
			m_ymd.AddExactKeyedParameter( exactKey, yp );
			// Errors are muted while the new entry's date and time are derived from its epoch
			// default.
			m_suppressErrors = true;
			this.CalculateDateTime( exactKey );
			m_suppressErrors = false;

			if ( ArrayAdded != null )
			{
				ArrayAdded.Invoke( exactKey, null );
			}
		}

		/// <summary>
		/// Returns the local clock reading; the flag does not change the result.
		/// </summary>
		private static DateTime GetLxiTaiTimeWithTimeZoneOffset( bool adjustTimeOfDay )
		{
			var now = DateTime.Now;
			return now;
		}

		public static readonly DateTime Date1970 = new DateTime( 1970, 1, 1 );
		public static readonly DateTime MinimumValidDate = new DateTime( 2006, 1, 1 );

		/// <summary>
		/// Subtracts the local UTC offset from the local time since 1970, so at UTC+1 a local time
		/// of 01:00 on 1 Jan 1970 gives zero seconds.
		/// </summary>
		private static TimeSpan GetTimeSinceLxi1970( DateTime now )
		{
			var ts = now - Date1970 - TimeZone.CurrentTimeZone.GetUtcOffset( now );
			return ts;
		}

		public void AddKeyedParameter( string key )
		{
			AddExactKeyedParameter( key + LxiNames.lxiKey );
		}

		private void AddAdditionalParameters( string key )
		{
			TimeParameter epochSecondP = new TimeParameter();
			DateTime utcTime = KeyedDateTimeParameter.GetLxiTaiTimeWithTimeZoneOffset( true );
			TimeSpan timeSinceLxi1970 = KeyedDateTimeParameter.GetTimeSinceLxi1970( utcTime );
			epochSecondP.DefaultValue = timeSinceLxi1970.TotalSeconds;
			epochSecondP.Value = epochSecondP.DefaultValue;
			epochSecondP.DisplayName = "Epoch Second";
			epochSecondP.SaveRecallType = SaveRecallTypes.None;
			epochSecondP.ValueChanged += OnEpochSecondChanged;
			DateTime newBase = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Local );
			TimeSpan ts = DateTime.MaxValue.Subtract( newBase + TimeZone.CurrentTimeZone.GetUtcOffset( newBase ) );
			epochSecondP.MaxValue = ts.TotalSeconds;
			m_epochSeconds.AddKeyedParameter( key, epochSecondP );
			epochSecondP = new TimeParameter();
			epochSecondP.MinValue = 0;
			epochSecondP.MaxValue = 0.999999999;
			epochSecondP.DisplayName = "Epoch Fraction";
			epochSecondP.SaveRecallType = SaveRecallTypes.None;
			epochSecondP.ValueChanged += OnEpochFractionChanged;
			m_epochFraction.AddKeyedParameter( key, epochSecondP );

			IntParameter yp = new IntParameter();
			yp.MinValue = DateTime.Now.Year;
			yp.DisplayName = "Year Month Day";
			yp.ValueChanged += OnYearChanged;
			yp.SaveRecallType = SaveRecallTypes.None;
			m_ymd.AddKeyedParameter( key, yp );
		}

		private KeyedDateParameter m_ymd;
		private KeyedTimeParameter m_epochSeconds;
		private KeyedTimeParameter m_epochFraction;
		bool m_saveTime = false;
		bool m_combinedSetInProcess = false;
		bool m_clonedCopy = false;
		/// <summary>
		/// The flag makes this switch run once, on the first epoch edit, instead of on every
		/// change.
		/// </summary>
		void SetSaveParameters()
		{
			if (!m_saveTime )
			{
				m_saveTime = true;		// set this flag so we only do this once.
				foreach ( TimeParameter p in m_epochSeconds )
				{
					p.SaveRecallType = SaveRecallTypes.Measurement;
				}
				foreach ( TimeParameter p in m_epochFraction )
				{
					p.SaveRecallType = SaveRecallTypes.Measurement;
				}
				m_epochSeconds.SaveRecallType = SaveRecallTypes.Measurement;
				m_epochFraction.SaveRecallType = SaveRecallTypes.Measurement;
			}
		}

		/// <summary>
		/// Cleared by CopyEpochValues so copied epoch values do not rebuild the date and time.
		/// </summary>
		private bool m_runSynch = true;
		/// <summary>
		/// Raises EpochTimeChanged with the new seconds and the stored fraction, then rebuilds date
		/// and time, unless a combined set is writing both values at once.
		/// </summary>
		private void OnEpochSecondChanged( object sender, EventArgs e )
		{
			try
			{
				TimeParameter tp = sender as TimeParameter;
				SetSaveParameters();
				if ( !CombinedSetInProcess )
				{
					// Handlers receive the nominal key, so the suffix is stripped from the exact
					// key.
					string nominalKey = tp.Key.Replace( LxiNames.lxiKey, "" );
					if ( EpochTimeChanged != null )
					{
						EpochTimeChanged.Invoke( nominalKey, tp.Value, this.m_epochFraction.GetKeyedValue( nominalKey ) );
					}
					if ( m_runSynch )
					{
						CalculateDateTime( tp.Key );
					}
				}
			}
			catch
			{
				// A failure here is reported as an alarm time in the past, unless errors are
				// muted.
				if ( !m_suppressErrors )
				{
					IMessageService msg = InstrumentServiceProvider.GetService<IMessageService>();
					if ( msg != null )
						msg.PostErrorMsg(ScpiStatusNumber.IllegalParameterValue,"Alarm time occurs in the past.");
				}
			}

		}

		/// <summary>
		/// Same as the second handler, but date and time are rebuilt before the event is raised,
		/// and the event carries the stored seconds with the new fraction.
		/// </summary>
		private void OnEpochFractionChanged( object sender, EventArgs e )
		{
			SetSaveParameters();
			if ( !CombinedSetInProcess )
			{
				TimeParameter tp = sender as TimeParameter;
				if ( m_runSynch )
				{
					CalculateDateTime( tp.Key );
				}
				string nominalKey = tp.Key.Replace( LxiNames.lxiKey, "" );
				if ( EpochTimeChanged != null )
				{
					EpochTimeChanged.Invoke( nominalKey, this.m_epochSeconds.GetKeyedValue( nominalKey ), tp.Value );
				}
			}
		}

		/// <summary>
		/// Setting the flag also sets it on the linked instance, so its handlers skip work during
		/// the same combined set.
		/// </summary>
		private bool CombinedSetInProcess
		{
			get { return m_combinedSetInProcess; }

			set
			{
				m_combinedSetInProcess = value;
				if ( this.m_keyedDateTimeParameter != null )
				{
					m_keyedDateTimeParameter.m_combinedSetInProcess = m_combinedSetInProcess;
				}
			}
		}

		/// <summary>
		/// Seconds are copied with CombinedSetInProcess set so their handler stays quiet; fractions
		/// are copied with it cleared, so the fraction handler raises EpochTimeChanged, while
		/// m_runSynch being false keeps it from rebuilding date and time.
		/// </summary>
		public void CopyEpochValues( KeyedDateTimeParameter kdtp )
		{
			if ( kdtp == null || kdtp.EpochFraction == null || kdtp.EpochSecond == null )
			{
				return;
			}

			m_runSynch = false;

			CombinedSetInProcess = true;

			foreach ( DoubleParameter dp in kdtp.EpochSecond )
			{
				m_epochSeconds.SetExactKeyedDefaultValue( dp.Key, dp.DefaultValue);
				m_epochSeconds.SetExactKeyedValue( dp.Key, dp.Value );
			}

			CombinedSetInProcess = false;

			foreach ( DoubleParameter tp in kdtp.EpochFraction )
			{
				m_epochFraction.SetExactKeyedValue( tp.Key, tp.Value );
			}

			m_runSynch = true;
		}

		/// <summary>
		/// Re-encodes the DateParameter's year, month and day as yyyymmdd and writes it back under
		/// the same key through m_ymd.
		/// </summary>
		private void OnYearChanged( object sender, EventArgs e )
		{
			DateParameter yp = sender as DateParameter;
			int year = yp.Year;
			int month = yp.Month;
			int day = yp.Day;
			m_ymd.SetExactKeyedValue( yp.Key, year * 10000 + month * 100 + day );
		}

		private void OnMonthChanged( object sender, EventArgs e )
		{
		}

		private void OnDayChanged( object sender, EventArgs e )
		{
		}

		private void OnHourChanged( object sender, EventArgs e )
		{
		}

		private void OnMinuteChanged( object sender, EventArgs e )
		{
		}

		/// <summary>
		/// Clamps minutes and seconds inside the HHMMSS value: 127560.5 gives hour 12, minute 75
		/// and second 60.5, which become 59 and 59.999999999, so the value is rewritten as
		/// 125959.999999999.
		/// </summary>
		private void OnSecondChanged( object sender, EventArgs e )
		{
			DoubleParameter dp = sender as DoubleParameter;
			double val = dp.Value;
			bool changed = false;
			int hour = (int) val / 10000;
			int minute = ( (int) val - hour * 10000 ) / 100;
			double second = val - hour * 10000 - minute * 100;
			if ( minute > 59 )
			{
				changed = true;
				minute = 59;
			}
			if ( second > 59.999999999 )
			{
				changed = true;
				second = 59.999999999;
			}
			if ( changed )
			{
				dp.Value = hour * 10000 + minute * 100 + second;
			}
		}

		// get year month day and HMS parts separately
		// converts the calendar date and time into epoch seconds and fractions
		// then sets the epoch value
		public void CalculateExactEpochTime( string key, bool pastCheck )
		{
			// The date and time are split arithmetically: a yyyymmdd ending in 0715 gives month 7
			// and day 15, and HMS 83005.25 gives H 8, M 30, S 5.25.
			int ymd = m_ymd.GetExactKeyedValue( key );
			int y = ymd / 10000;
			int m = ( ymd - y * 10000 ) / 100;
			int d = ymd - y * 10000 - m * 100;
			double HMS = GetExactKeyedHMSValue( key );
			int H = (int) HMS / 10000;
			int M = ( (int) HMS - H * 10000 ) / 100;
			double S = HMS - H * 10000 - M * 100;
			// A negative part means a lookup returned -1 for a missing key, so nothing is
			// computed.
			if ( y < 0 || m < 0 || d < 0 || H < 0 || M < 0 || S < 0 )
			{
				return;
			}
			// Monitor locks are reentrant, so this also works when called from SetExactKeyedValue,
			// which already holds the lock.
			lock ( m_calculatingDateTime )
			{
				var nowTime = GetLxiTaiTimeWithTimeZoneOffset( false );
				try
				{
					// With the past check on, an alarm at or before the current local time is
					// reported and no epoch value is written; an invalid date thrown by the
					// DateTime constructor lands in the same catch.
					if ( pastCheck && nowTime.CompareTo( new DateTime( y, m, d, H, M, (int) S ) ) >= 0 )
					{
						LxiErrors.IllegalParameterError("Alarm time occurs in the past.");
					}
				}
				catch
				{
					if ( !m_suppressErrors )
					{
						IMessageService msg = InstrumentServiceProvider.GetService<IMessageService>();
						if ( msg != null )
							msg.PostErrorMsg(ScpiStatusNumber.IllegalParameterValue,"Alarm time occurs in the past.");
					}
					return;
				}
				

				int s = (int) S;
				DateTime dateTime = new DateTime( y, m, d, H, M, s, DateTimeKind.Local );
				// Whole seconds go to the epoch-second value and the remainder S - s becomes the
				// fraction, 0.25 in the 5.25 example.
				TimeSpan ts = dateTime - Date1970 - TimeZone.CurrentTimeZone.GetUtcOffset( dateTime );
				SetExactKeyedEpochTime( key, ts.TotalSeconds, S - s );
			}
		}

		public void CalculateExactEpochTime( string key )
		{
			CalculateExactEpochTime( key, true );
		}

		public void CalculateEpochTime( string key )
		{
			CalculateExactEpochTime( key + LxiNames.lxiKey );
		}

		/// <summary>
		/// Reports whether the stored epoch pair equals the pair derived from the stored date and
		/// time, comparing fractions truncated to microseconds and whole seconds exactly.
		/// </summary>
		public bool DateTimeMatchesEpochTime( string key )
		{
			int ymd = m_ymd.GetKeyedValue( key );
			int y = ymd / 10000;
			int m = ( ymd - y * 10000 ) / 100;
			int d = ymd - y * 10000 - m * 100;
			double HMS = this.GetKeyedHMSValue( key );
			int H = (int) HMS / 10000;
			int M = ( (int) HMS - H * 10000 ) / 100;
			double S = HMS - H * 10000 - M * 100;

			if ( y < 0 || m < 0 || d < 0 || H < 0 || M < 0 || S < 0 )
			{
				return false;
			}

			double fracValue = this.m_epochFraction.GetKeyedValue( key );
			double secValue = this.m_epochSeconds.GetKeyedValue( key );

			int s = (int) S;
			DateTime dateTime = new DateTime( y, m, d, H, M, s, DateTimeKind.Local );
			TimeSpan ts = dateTime - Date1970 - TimeZone.CurrentTimeZone.GetUtcOffset( dateTime );

			return ( (int)( fracValue * 1E6 ) == (int)( (S - s) * 1E6 ) && secValue == ts.TotalSeconds );
		}

		/// <summary>
		/// Lock object that serialises the conversions between date and time and epoch values.
		/// </summary>
		private object m_calculatingDateTime = new object();

		/// <summary>
		/// Starts true, so error messages stay muted until the first DoAddKeyedParameter call
		/// clears it.
		/// </summary>
		private bool m_suppressErrors = true;

		/// <summary>
		/// Inverse of CalculateExactEpochTime: turns the epoch pair back into yyyymmdd and
		/// HHMMSS.fraction, doing nothing if any of the four entries is missing under the key.
		/// </summary>
		private void CalculateDateTime( string key )
		{
			TimeParameter epochSecondP = this.m_epochSeconds.GetExactKeyedParameter(key) as TimeParameter;
			TimeParameter epochFractionP = this.m_epochFraction.GetExactKeyedParameter(key) as TimeParameter;
			IntParameter ymdP = this.m_ymd.GetExactKeyedParameter(key) as IntParameter;
			DoubleParameter hmsP = GetExactKeyedParameter(key) as DoubleParameter;
			if ( epochSecondP != null && epochFractionP != null && ymdP != null && hmsP != null)
			{
				lock ( m_calculatingDateTime )
				{
					double sec = epochSecondP.Value;
					// The cast applies to sec alone, so seconds are truncated before being scaled
					// to 100 ns ticks; the fraction is added separately below.
					long ticks = (long) sec * 10000000;
					DateTime newBase = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Local );
					TimeSpan ts = new TimeSpan( ticks );
					DateTime dateTime;
					// Seconds past the largest representable span are clamped to DateTime.MaxValue
					// to avoid overflowing the addition.
					if ( DateTime.MaxValue.Subtract( newBase + TimeZone.CurrentTimeZone.GetUtcOffset( newBase ) ) < ts )
					{
						dateTime = DateTime.MaxValue;
					}
					else
					{
						dateTime = newBase + ts;
						dateTime += TimeZone.CurrentTimeZone.GetUtcOffset( dateTime );
					}

					ymdP.Value = dateTime.Year * 10000 + dateTime.Month * 100 + dateTime.Day;
					// The fraction comes straight from the epoch-fraction parameter, so 8:30:05
					// with fraction 0.25 gives 83005.25.
					hmsP.Value = dateTime.Hour * 10000 + dateTime.Minute * 100 + (double)dateTime.Second + epochFractionP.Value;
				}
			}
		}

		/// <summary>
		/// Takes a nominal key; the loop breaks right after removing because changing m_Data would
		/// make the enumerator throw on its next step.
		/// </summary>
		public void Remove( string key )
		{
			foreach ( DoubleParameter p in m_Data )
			{
				if ( p.Key == key + LxiNames.lxiKey )
				{
					m_Data.Remove( p );
					Size -= 1;

					if ( ArrayRemoved != null )
					{
						ArrayRemoved.Invoke( key, null );
					}
					break;
				}
			}
			m_ymd.Remove( key );
			m_epochFraction.Remove( key );
			m_epochSeconds.Remove( key );
		}

		public void SetKeyedTime( string key, DateTime dt )
		{
			SetExactKeyedTime( key + LxiNames.lxiKey, dt );
		}

		/// <summary>
		/// Both values are written while CombinedSetInProcess is set, so the handlers do not act on
		/// a half-updated pair; one notification follows.
		/// </summary>
		public void SetKeyedEpochTime( string key, double sec, double frac )
		{
			CombinedSetInProcess = true;
			this.m_epochSeconds.SetKeyedValue( key, sec );
			this.m_epochFraction.SetKeyedValue( key, frac );
			CombinedSetInProcess = false;

			string exactKey = key + LxiNames.lxiKey;
			this.InvokeEpochTimeChanged(key, exactKey);
		}

		public void SetExactKeyedEpochTime( string key, double sec, double frac )
		{
			CombinedSetInProcess = true;
			this.m_epochSeconds.SetExactKeyedValue( key, sec );
			this.m_epochFraction.SetExactKeyedValue( key, frac );
			CombinedSetInProcess = false;

			// The event uses the nominal key, the recalculation uses the exact key.
			string nominalKey = key.Replace( LxiNames.lxiKey, "" );
			this.InvokeEpochTimeChanged(nominalKey, key);
		}

		/// <summary>
		/// Raises EpochTimeChanged with values looked up by nominal key, rebuilds date and time
		/// unless m_runSynch is cleared, then repeats this on the linked instance.
		/// </summary>
		private void InvokeEpochTimeChanged(string nominalKey, string exactKey)
		{
			if ( EpochTimeChanged != null )
			{
				this.EpochTimeChanged.Invoke(nominalKey, m_epochSeconds.GetKeyedValue(nominalKey), m_epochFraction.GetKeyedValue(nominalKey));
			}

			if ( m_runSynch )
			{
				this.CalculateDateTime( exactKey );
			}

			if ( this.m_keyedDateTimeParameter != null )
			{
				m_keyedDateTimeParameter.InvokeEpochTimeChanged( nominalKey, exactKey );
			}
		}

		/// <summary>
		/// The fractional part is split off: 1000.75 seconds gives 1000 whole seconds and a
		/// fraction of 0.75.
		/// </summary>
		public void SetExactKeyedTime( string key, DateTime dt )
		{
			TimeSpan ts = dt - Date1970 - TimeZone.CurrentTimeZone.GetUtcOffset( dt );
			double ticks = ts.TotalSeconds;
			double frac = ticks - (int) ( ticks );
			ticks -= frac;
			SetExactKeyedEpochTime( key, ticks, frac );
		}

		#region ActiveMeasParameter
		public event System.EventHandler ArrayAdded;
		public event System.EventHandler ArrayRemoved;
		#endregion

		public event AlarmTimeHandler EpochTimeChanged;

		private KeyedDateTimeParameter m_keyedDateTimeParameter = null; // only used for Active parameters

		#region Keyed parameter methods

		/// <summary>
		/// Target of the SCPI command built in OnCreateScpiCommand.
		/// </summary>
		public void SetKeyedValue( string key, string date, string time )
		{
			SetExactKeyedValue( key + LxiNames.lxiKey, date, time );
		}

		/// <summary>
		/// Time must be H:M:S with an invariant-culture seconds value, such as "08:30:05.25" giving
		/// 8, 30 and 5.25; anything outside 0-23, 0-59 and 0-59.999999 reports an invalid argument
		/// and changes nothing.
		/// </summary>
		public void SetExactKeyedValue( string key, string date, string time )
		{
			string[] split = time.Split( ':' );
			int hour, minute;
			double second;
			if ( split.Length != 3 || !Int32.TryParse( split[ 0 ], out hour ) || !Int32.TryParse( split[ 1 ], out minute ) || !Double.TryParse( split[ 2 ], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out second ) || hour > 23 || hour < 0 || minute > 59 || minute < 0 || second > 59.999999 || second < 0 )
			{
				LxiErrors.InvalidArgumentError( time );
				return;
			}
			SetExactKeyedValue( key, date, hour, minute, second );
		}

		public void SetExactKeyedValue( string key, string date, int hour, int minute, double second )
		{
			lock ( m_calculatingDateTime )
			{
				try
				{
					// If the date string is rejected, the method returns before touching the time
					// or epoch values.
					m_ymd.SetExactKeyedValue( key, date );
				}
					// ReSharper disable once EmptyGeneralCatchClause
				catch
				{
					return;
				}
				foreach ( DoubleParameter p in m_Data )
				{
					if ( p.Key == key )
					{
						// Writes through DataElement and then derives the epoch pair directly from
						// the new date and time.
						p.DataElement.Value = hour * 10000 + minute * 100 + second;

						CalculateExactEpochTime( key );
						return;
					}
				}

				LxiErrors.InvalidExactKeyError( key );
			}
			CalculateExactEpochTime( key );
		}

		public IParameter GetExactKeyedIParameter( string key )
		{
			return GetExactKeyedParameter( key );
		}

		/// <summary>
		/// An unknown key reports an error and yields null.
		/// </summary>
		public IParameter<double> GetExactKeyedParameter( string key )
		{
			foreach ( IParameter<double> p in m_Data )
			{
				if ( p.Key == key )
				{
					return p;
				}
			}
			LxiErrors.InvalidExactKeyError( key );
			return null;
		}

		public IParameter GetKeyedIParameter( string key )
		{
			return GetKeyedParameter( key );
		}

		public IParameter<double> GetKeyedParameter( string key )
		{
			return GetExactKeyedParameter( key + LxiNames.lxiKey );
		}

		private double GetKeyedHMSValue( string key )
		{
			return GetExactKeyedHMSValue( key + LxiNames.lxiKey );
		}

		/// <summary>
		/// Returns -1 for an unknown key after reporting it, which the callers' negative checks
		/// then catch.
		/// </summary>
		private double GetExactKeyedHMSValue( string key )
		{
			foreach ( DoubleParameter p in m_Data )
			{
				if ( p.Key == key )
				{
					return p.DataElement.Value;
				}
			}
			LxiErrors.InvalidExactKeyError( key );
			return -1;
		}

		/// <summary>
		/// Target of the SCPI query: the date and time strings, with a note appended when the epoch
		/// pair does not match them.
		/// </summary>
		private string GetKeyedValue( string key )
		{
			DateParameter d = m_ymd.GetKeyedParameter( key ) as DateParameter;
			DoubleParameter t = GetKeyedParameter( key ) as DoubleParameter;

			TimeOfDayParameter tod = new TimeOfDayParameter();
			if ( t != null ) tod.Value = t.Value;
			string s = "";
			if ( !DateTimeMatchesEpochTime( key ) )
			{
				s = " (epoch time not set)";
			}

			if ( d != null )
			{
				return d.FormattedString + " " + tod.FormattedString + s;
			}
			LxiErrors.InvalidKeyError( key );
			return "Invalid Key";
		}
		#endregion

		#region ScpiParameterArray

		protected override void OnCreatingScpiNode( SANumericSuffixDataElement numericSuffix )
		{
			// This array does not support Suffix
		}

		/// <summary>
		/// The query takes one string key and returns one string, produced by GetKeyedValue.
		/// </summary>
		protected override ScpiQuery OnCreateScpiQuery( ScpiParameterArray parameterArray, SANumericSuffixDataElement numericSuffixDataElement )
		{
			Ccl.Api.UI.Scpi.StringParameter keyP = new Ccl.Api.UI.Scpi.StringParameter(new StringDataElement( "" ) );
			Ccl.Api.UI.Scpi.StringParameter valueP = new Ccl.Api.UI.Scpi.StringParameter(new StringDataElement( "" ) );
			GetKeyedValueDelegate getObj = new GetKeyedValueDelegate( GetKeyedValue );
			Keysight.Ccl.Api.UI.StringDataElement dummyDataElement = valueP.DataElement;
			QueryUIAction queryAction = new QueryUIAction( getObj, dummyDataElement, keyP.DataElement );
			return new ScpiQuery( new Ccl.Api.UI.Scpi.StringParameter[] { keyP }, queryAction, new Ccl.Api.UI.Scpi.StringParameter[] { valueP } );
		}

		/// <summary>
		/// The command takes key, date and time strings, with defaults of an empty key, 1970/1/1
		/// and 00:00:00.000000, and passes them to SetKeyedValue.
		/// </summary>
		protected override SAScpiCommand OnCreateScpiCommand( ScpiParameterArray parameterArray, SANumericSuffixDataElement numericSuffixDataElement )
		{
			Ccl.Api.UI.Scpi.StringParameter keyP = new Ccl.Api.UI.Scpi.StringParameter(new StringDataElement( "" ) );
			Ccl.Api.UI.Scpi.StringParameter dateP = new Ccl.Api.UI.Scpi.StringParameter(new StringDataElement( "1970/1/1" ) );
			Ccl.Api.UI.Scpi.StringParameter timeP = new Ccl.Api.UI.Scpi.StringParameter(new StringDataElement( "00:00:00.000000" ) );

			SetKeyedValueDelegate setObj = new SetKeyedValueDelegate( SetKeyedValue );
			Keysight.Ccl.Api.UI.UIAdapters.CommandUIAction commandAction = new Keysight.Ccl.Api.UI.UIAdapters.CommandUIAction(setObj, null,  keyP.DataElement, dateP.DataElement, timeP.DataElement);
			ImmediateAction immediateAction = new ImmediateAction();
			return new SAScpiCommand( immediateAction, new Ccl.Api.UI.Scpi.StringParameter[] { keyP, dateP, timeP }, commandAction );
		}

		private delegate string GetKeyedValueDelegate( string key );
		private delegate void SetKeyedValueDelegate( string key, string date, string time );
		#endregion
	}
}
