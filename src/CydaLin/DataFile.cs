/*
 * A file of saved data read and written off the main thread. Disk work runs in call order on one
 * background worker; its results come back on the main thread through DataFile.Update, which the
 * game calls each frame. WriteAsync takes the data at the call (OnWrite runs at once into memory),
 * and ReadAsync applies what was read inside Update (OnRead runs there), so the subclass's fields
 * are only ever touched on the main thread. A missing file, or one whose OnRead throws, ends in
 * Reset. unfinishedTaskCount counts calls whose result Update has not delivered yet. ExitAsync
 * lets the worker finish what is queued and stop; it counts as a task until then.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace CydaLin
{
	public abstract class DataFile
	{
		static readonly BlockingCollection<Func<Action>> _jobs = new BlockingCollection<Func<Action>>();
		static readonly ConcurrentQueue<Action> _results = new ConcurrentQueue<Action>();
		static readonly Func<Action> _exit = () => OnWorkerStopped;
		static Thread _worker;

		public static int unfinishedTaskCount { get; private set; }

		readonly string _filePath;

		protected DataFile(string filePath)
		{
			_filePath = filePath;
			Reset();
		}

		public abstract void Reset();

		private protected abstract void Read(Stream stream);

		private protected abstract void Write(Stream stream);

		public void ReadAsync()
		{
			Enqueue(() =>
			{
				byte[] bytes;
				try
				{
					bytes = File.ReadAllBytes(_filePath);
				}
				catch (Exception)
				{
					bytes = null;
				}
				return () => Apply(bytes);
			});
		}

		public void WriteAsync(Action onDone = null)
		{
			MemoryStream stream = new MemoryStream();
			Write(stream);
			byte[] bytes = stream.ToArray();
			Enqueue(() =>
			{
				Exception error = null;
				try
				{
					File.WriteAllBytes(_filePath, bytes);
				}
				catch (Exception e)
				{
					error = e;
				}
				return () =>
				{
					if (error != null)
						Debug.LogException(error);
					onDone?.Invoke();
				};
			});
		}

		void Apply(byte[] bytes)
		{
			if (bytes == null)
			{
				Reset();
				return;
			}
			try
			{
				Read(new MemoryStream(bytes));
			}
			catch (Exception)
			{
				Reset();
			}
		}

		public static void Update()
		{
			while (_results.TryDequeue(out Action result))
			{
				unfinishedTaskCount--;
				result();
			}
		}

		public static void ExitAsync()
		{
			Enqueue(_exit);
		}

		static void Enqueue(Func<Action> job)
		{
			unfinishedTaskCount++;
			_jobs.Add(job);
			if (_worker == null)
				StartWorker();
		}

		static void StartWorker()
		{
			_worker = new Thread(Work) { IsBackground = true, Name = "DataFile" };
			_worker.Start();
		}

		static void Work()
		{
			while (true)
			{
				Func<Action> job = _jobs.Take();
				_results.Enqueue(job());
				if (job == _exit)
					return;
			}
		}

		static void OnWorkerStopped()
		{
			_worker.Join();
			_worker = null;
			// Calls made after ExitAsync wait in the queue for a new worker.
			if (_jobs.Count > 0)
				StartWorker();
		}
	}

	public abstract class BinaryDataFile : DataFile
	{
		protected BinaryDataFile(string filePath) : base(filePath)
		{
		}

		protected abstract void OnRead(BinaryReader reader);

		protected abstract void OnWrite(BinaryWriter writer);

		private protected override void Read(Stream stream)
		{
			using (BinaryReader reader = new BinaryReader(stream))
				OnRead(reader);
		}

		private protected override void Write(Stream stream)
		{
			using (BinaryWriter writer = new BinaryWriter(stream))
				OnWrite(writer);
		}
	}

	public abstract class TextDataFile : DataFile
	{
		protected TextDataFile(string filePath) : base(filePath)
		{
		}

		protected abstract void OnRead(StreamReader reader);

		protected abstract void OnWrite(StreamWriter writer);

		private protected override void Read(Stream stream)
		{
			using (StreamReader reader = new StreamReader(stream))
				OnRead(reader);
		}

		private protected override void Write(Stream stream)
		{
			using (StreamWriter writer = new StreamWriter(stream))
				OnWrite(writer);
		}
	}
}
