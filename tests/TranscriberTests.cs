/*
 * Tests Transcriber against a service expected at a local address: one test synthesizes a spoken
 * sentence with espeak-ng and checks the transcript's duration and first token, the other expects
 * an empty upload to raise an HTTP error.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using ALBELOR.ASR;
using Xunit;

public class TranscriberTests
{
    Transcriber TheTranscriber = new Transcriber("http://127.0.0.1:5000/");

    [Fact]
    public async Task TranscribesARecording()
    {
        // WaitForExit makes sure speech.wav is fully written before it is uploaded.
        Process.Start("espeak-ng", "-w speech.wav \"Hello world, this is a test of speech recognition.\"").WaitForExit();
        Transcript transcript = await TheTranscriber.TranscribeFile("speech.wav");
        Assert.InRange(transcript.Duration, 1, 10);
        Token token = transcript.Segments[0].Tokens[0];
        Assert.True(token.T1 > token.T0);
        Assert.Contains(token.Text, transcript.Text);
    }

    [Fact]
    public async Task RefusesAnEmptyUpload()
    {
        await Assert.ThrowsAsync<HttpRequestException>(() => TheTranscriber.TranscribeFileBytes(new byte[0]));
    }
}
