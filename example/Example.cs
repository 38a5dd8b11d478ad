/*
 * Transcribes the file named by the second argument with a Transcriber built from the first, then
 * prints the transcript and each segment's span.
 */
#:project ../src
using ALBELOR.ASR;

var transcript = await new Transcriber(args[0]).TranscribeFile(args[1]);
Console.WriteLine($"{transcript.Backend}, {transcript.Duration} s: {transcript.Text}");
foreach (var segment in transcript.Segments)
    Console.WriteLine($"{segment.T0}-{segment.T1} ms: {segment.Text}");
